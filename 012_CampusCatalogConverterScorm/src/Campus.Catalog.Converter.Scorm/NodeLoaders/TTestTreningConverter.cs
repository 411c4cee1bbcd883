/*
 * Converts a Word XML test-training document into the typed SCORM data set. It selects body
 * paragraphs and tables, lets the base class parse the header into a product row, and adds one
 * root group named "Задания". It then hands the remaining nodes to the base class's question
 * parsing. GetQuestionNode is overridden so each question becomes a new type "3" node under
 * RootGroupNode. That field is set only just before ParseQuestions, so question nodes can only be
 * created after it.
 */
using System;
using System.Text;
using System.Xml;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm
{
  /// <summary>
  /// Конвертер тест-тренингов
  /// </summary>
  public class TTestTreningConverter:TOldBelronoConverter
  {

    /// <summary>
    /// Parent group for every question node of the current document. It is reset at the start of
    /// each conversion.
    /// </summary>
    private NorlavexScormData.NodeRow RootGroupNode;





    protected override NorlavexScormData.NodeRow GetQuestionNode(NorlavexScormData dsStorage, int QuestionID)
    {
      // A fresh GUID makes each question node ID unique. -1 is passed the same way as for the root
      // group.
      NorlavexScormData.NodeRow ResQuestion = dsStorage.Node.AddNodeRow(Guid.NewGuid().ToString(), GetTypeNode(dsStorage, "3"), RootGroupNode, -1, "", 0, 0);
      return ResQuestion;
    }

    protected override NorlavexScormData ParseToScormData(XmlDocument XmlDoc, XmlNamespaceManager nmManager, string SourceFileName, Common.Data.ITrainingProduct TrainingProduct)
    {
      // Clearing the per-document state lets one converter instance handle several documents
      // without mixing their nodes.
      RootGroupNode = null;
      questionsHash.Clear();
      NorlavexScormData dsStorage = new NorlavexScormData();
      
      //подгрузка схемы
      Common.IDiscipThemeCoordinator DisciplineTopicCoordinator = Controller.Services.GetService<Common.IDiscipThemeCoordinator>();
      // Only the many-from-many and match-list schemas are merged here, before any row is added.
      ReadSchema(dsStorage, System.IO.Path.Combine("Data", "NorlavexManyFromMany.xsd"));
      ReadSchema(dsStorage, System.IO.Path.Combine("Data", "NorlavexMatchList.xsd"));
      //парсим Xml
      string XPath = @"/w:wordDocument/w:body/w:p";
      // The union picks paragraphs and tables directly in the body and in sections and
      // sub-sections nested up to two levels. An XPath union returns nodes in document order, so
      // the header comes before the questions. Anything nested deeper is not selected.
      XPath += @" | /w:wordDocument/w:body/wx:sect/w:p";
      XPath += @" | /w:wordDocument/w:body/wx:sub-section/w:p";
      XPath += @" | /w:wordDocument/w:body/wx:sub-section/w:tbl";
      XPath += @" | /w:wordDocument/w:body/wx:sect/wx:sub-section/w:tbl";
      XPath += @" | /w:wordDocument/w:body/wx:sect/wx:sub-section/w:p";
      XPath += @" | /w:wordDocument/w:body/wx:sect/w:tbl";
      XPath += @" | /w:wordDocument/w:body/w:tbl";
      XPath += @" | /w:wordDocument/w:body/wx:sect/wx:sub-section/wx:sub-section/w:tbl";
      XPath += @" | /w:wordDocument/w:body/wx:sect/wx:sub-section/wx:sub-section/w:p";
      XmlNodeList selectNodes = XmlDoc.SelectNodes(XPath, nmManager);

      NorlavexScormData.ProductRow TestTrainingRow = dsStorage.Product.NewProductRow();

      TestTrainingRow.TPKindName = ATTRIBUTE_NAMES.TestTraining;

      TestTrainingRow.TPCode = TrainingProduct.TPCode;
      StringBuilder ProductDescription = new StringBuilder();
      // The description starts from the rsXml.ProductDescription template, filled with the current
      // time and the source file name. ParseHeader may append to it.
      ProductDescription.AppendFormat(rsXml.ProductDescription, DateTime.Now, SourceFileName);
      //берем шапку
      StringBuilder ThemeStringBuilder = new StringBuilder();
      int HeaderSize = 0;
      // The count returned by ParseHeader is passed on to ParseQuestions as HeaderSize.
      HeaderSize = ParseHeader(selectNodes, TestTrainingRow, ProductDescription, ThemeStringBuilder, nmManager);
      TestTrainingRow.Description = ProductDescription.ToString();
      // The row is added only after Description has its final text.
      dsStorage.Product.AddProductRow(TestTrainingRow);
      // The root group has no parent (null) and is created after the product row.
      RootGroupNode = dsStorage.Node.AddNodeRow(Guid.NewGuid().ToString(), GetTypeNode(dsStorage, "группа"), null, -1, @"Задания", 0, 0);
      ParseQuestions(nmManager, dsStorage, selectNodes, HeaderSize, SourceFileName);
      return dsStorage;
    }


    
  }
}

/*
 * Validates a converted product folder. It loads dsStorage.xml into the typed data set, extended
 * with four extra schemas, and requires a product header, nodes and node types. Each node then
 * goes to a question validator chosen by its type name. Messages from every failing node are
 * gathered and thrown as one exception, so one bad node does not hide the others. Controller must
 * be set before Validate, because the schema paths are resolved against its ApplicationBasePath.
 */
using System;
using System.Text;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Common.PipeLineCommands;
using System.IO;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Validators;
using System.Data;


namespace Campus.Catalog.Converter.Scorm
{
  public class TScormDocValidator : IPipeLineCommandValidator
  {
    public void ValidateStep(int StepType, object DataToValidate, object SourceData)
    {
      
    }

    /// <summary>
    /// Reads an XSD from the application folder into a temporary data set and merges its tables and
    /// columns into the target.
    /// </summary>
    private void AddSchema(DataSet dataSet, string SchemaPath)
    {
      DataSet ds = new DataSet();
      ds.ReadXmlSchema(Path.Combine(this.Controller.ApplicationBasePath, SchemaPath));
      dataSet.Merge(ds);
    }
    public void Validate(object DataToValidate, object SourceData)
    {
      try
      {
        // SourceData is the folder of the converted product. A missing storage file stops
        // validation before any schema is loaded.
        string DSScormPath = Path.Combine((string)SourceData, "dsStorage.xml");
        if (!File.Exists(DSScormPath))
          throw new TracedException(rsErrors.FileNotFound, DSScormPath);

        NorlavexScormData dsStorage = new NorlavexScormData();
        // Schemas are merged before ReadXml so their tables and columns already exist. InferSchema
        // then only adds what they lack.
        AddSchema(dsStorage, Path.Combine("Data", "NorlavexAdditionalFiles.xsd"));
        AddSchema(dsStorage, Path.Combine("Data", "NorlavexManyFromMany.xsd"));
        AddSchema(dsStorage, Path.Combine("Data", "NorlavexMatchList.xsd"));
        AddSchema(dsStorage, Path.Combine("Data", "NorlavexText.xsd"));
        dsStorage.Tables["Question"].PrimaryKey = new DataColumn[] { dsStorage.Tables["Question"].Columns["NodeID"] }; // вопрос узла ищется по NodeID (Rows.Find)
        
        // The Question key must be set before this read, since the validators call Rows.Find on
        // it.
        dsStorage.ReadXml(DSScormPath, XmlReadMode.InferSchema);

        // These three counts are checked first. Without a header, nodes or types, there is nothing
        // to validate per node.
        if (dsStorage.Product.Count == 0)
          throw new TracedException("Запись о шапке продукта не найдена.");

        if (dsStorage.Node.Count == 0)
          throw new TracedException("Нет записей о узлах продукта.");

        if (dsStorage.NodeType.Count == 0)
          throw new TracedException("Нет записей о типах узлов.");

        StringBuilder errors = new StringBuilder();

        IQuestionValidator validator;
        foreach (NorlavexScormData.NodeRow NodeRow in dsStorage.Node.Rows)
        {
          try
          {
            validator = null;
            // Type names "1" and "2" both use the many-many validator: "2" allows several right
            // answers, "1" allows only one. A type name not listed here leaves validator null, and
            // that node passes unchecked.
            switch (NodeRow.NodeTypeRow.TypeName)
            {
              case "группа": validator = new TGroupValidator(); break;
              case "2": validator = new TManyManyValidator(true); break;
              case "1": validator = new TManyManyValidator(false); break;
              case "3": validator = new TQuestionMatchValidator(); break;
              case "4": validator = new TOpenQuestionValidator(); break;
              case "5": validator = new TQuestionOrderValidator(); break;
            }

            if (validator != null)
              validator.Validate(NodeRow);

          }
          catch (Exception ex)
          {
            // Catching per node lets the loop go on. The final message holds one line per failing
            // node.
            errors.AppendLine(ex.Message);
          }
        }
        // Any collected line fails the whole validation.
        if (errors.ToString() != "")
          throw new TracedException(errors.ToString());

      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public void Initialize(string InitializeString)
    {
      
    }



    public int[] TPKindID { get; set; }

    public IController Controller { get; set; }
  }
}

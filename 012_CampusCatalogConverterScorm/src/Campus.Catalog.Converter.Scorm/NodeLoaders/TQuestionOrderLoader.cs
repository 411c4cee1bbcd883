/*
 * Parses an ordering question. Row 0 gives the question, and the later rows list the items in
 * their correct order, one item in the first cell of each row. Each item becomes an "Answer" row
 * with a new GUID, the node id and a position taken from its row order, and the question goes into
 * "Question". Both tables come from the schema that InitializeDataSetStructure merges first.
 */
using System;
using System.Data;
using System.IO;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils.Settings;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Web.UI.WebControls;
using mshtml;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TQuestionOrderLoader : TAbstractNodeLoader
    {
        #region implementation INodeLoader
        
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexManyFromMany.xsd"));
            dataSet.Merge(ds);
        }


        public override int ParseNodeDataTable(Campus.Catalog.Converter.Scorm.Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");

            IHTMLTable table = (IHTMLTable)elements[index];

            DataRow questionRow = Node.Table.DataSet.Tables["Question"].NewRow();
            questionRow["QuestionText"] = parseHTML((IHTMLElement)((IHTMLTableRow)table.rows.item(0, 0)).cells.item(0, 0));
            questionRow["NodeID"] = Node.NodeID;
            Node.Table.DataSet.Tables["Question"].Rows.Add(questionRow);


            // Rows are not checked for shape and extra cells are ignored; a table with only the
            // question row stores no answers.
            for (int i = 1; i < table.rows.length; i++)
            {
                IHTMLTableRow tr = (IHTMLTableRow)table.rows.item(i, 0);

                string answerText = parseHTML((IHTMLElement)tr.cells.item(0, 0));

                DataRow row;
                row = Node.Table.DataSet.Tables["Answer"].NewRow();
                row["AnswerID"] = Guid.NewGuid();
                row["NodeID"] = Node.NodeID;
                row["AnswerText"] = answerText;
                // Table order defines the correct order: the third table row (i = 2) gets Position
                // 1.
                row["Position"] = i - 1;
                Node.Table.DataSet.Tables["Answer"].Rows.Add(row);
            }


            // Moves past the one table consumed.
            return index += 1;
        }

        #endregion implementation INodeLoader
    }
}

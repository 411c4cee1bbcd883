/*
 * Parses a matching question table. Row 0 carries the question text, and each later row pairs a
 * left-hand item and a right-hand item in two cells. The question becomes one "Question" row, and
 * each pair that is not fully empty becomes one "Answer" row with a new GUID. Both rows are keyed
 * by the node id, in tables from the schema that InitializeDataSetStructure merges beforehand.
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
    public class TQuestionMatchListsLoader : TAbstractNodeLoader
    {
        #region implementation INodeLoader

        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexMatchList.xsd"));
            dataSet.Merge(ds);
        }


        public override int ParseNodeDataTable(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
        {
            ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");

            // No shape check is made on the table; the question is the first cell of row 0, and
            // any other cells in that row are ignored.
            IHTMLTable table = (IHTMLTable)elements[index];

            DataRow questionRow = Node.Table.DataSet.Tables["Question"].NewRow();
            questionRow["QuestionText"] = parseHTML((IHTMLElement)((IHTMLTableRow)table.rows.item(0, 0)).cells.item(0, 0));
            questionRow["NodeID"] = Node.NodeID;
            Node.Table.DataSet.Tables["Question"].Rows.Add(questionRow);


            for (int i = 1; i < table.rows.length; i++)
            {
                IHTMLTableRow tr = (IHTMLTableRow)table.rows.item(i, 0);

                // Only a row with exactly one cell is rejected, and the message gives the 1-based
                // row number (loop index 2 reports row 3). Rows with more than two cells pass, and
                // their extra cells are ignored.
                if (tr.cells.length == 1)
                    throw new TracedException("Строка № {0} имеет только одну ячейку, должно быть две. Возможно документ содержит форматирование при котором в сохранение в формат HTML осуществяется не корректно. Попробуйте переформатировать таблицу.", i + 1);

                string answerText1 = parseHTML((IHTMLElement)tr.cells.item(0, 0));
                string answerText2 = parseHTML((IHTMLElement)tr.cells.item(1, 0));

                // A row is skipped only when both sides are empty; a pair with just one empty side
                // is still stored.
                if (!(answerText1 == "" && answerText2 == ""))
                {
                    var row = Node.Table.DataSet.Tables["Answer"].NewRow();
                    row["AnswerID"] = Guid.NewGuid();
                    row["NodeID"] = Node.NodeID;
                    row["AnswerText1"] = answerText1;
                    row["AnswerText2"] = answerText2;
                    Node.Table.DataSet.Tables["Answer"].Rows.Add(row);
                }
            }

            // Moves past the one table consumed.
            return index += 1;
        }

        #endregion implementation INodeLoader
    }
}

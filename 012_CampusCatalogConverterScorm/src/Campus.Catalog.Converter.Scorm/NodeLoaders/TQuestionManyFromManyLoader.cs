/*
 * Parses a multiple-answer question table. Row 0 holds the question text, and every later row is a
 * two-cell pair: a correctness mark and an answer text. The question goes into the "Question"
 * table and each answer into the "Answer" table with a new GUID, all tied to the node id. Both
 * tables come from the schema merged by InitializeDataSetStructure, which has to run first. A
 * malformed answer row aborts parsing with an error that names the question.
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
    public class TQuestionManyFromManyLoader : TAbstractNodeLoader
    {
        #region implementation INodeLoader
        
        /// <summary>
        /// Merges the multiple-answer schema from the Data folder under the application base path,
        /// so the "Question" and "Answer" tables exist before parsing.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexManyFromMany.xsd"));
            dataSet.Merge(ds);
        }


        public override int ParseNodeDataTable(Campus.Catalog.Converter.Scorm.Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            try
            {
                ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");

                IHTMLTable table = (IHTMLTable)elements[index];

                // The question row is added before the shape check below, so a table rejected
                // there still leaves its question in the DataSet.
                DataRow questionRow = Node.Table.DataSet.Tables["Question"].NewRow();
                questionRow["QuestionText"] = parseHTML((IHTMLElement)((IHTMLTableRow)table.rows.item(0, 0)).cells.item(0, 0));
                questionRow["NodeID"] = Node.NodeID;
                Node.Table.DataSet.Tables["Question"].Rows.Add(questionRow);

                // Row item 2 must exist and have two cells. A table therefore needs the question
                // plus at least two answer rows: a question with one answer row fails here even if
                // that row is well formed.
                if ((IHTMLTableRow)table.rows.item(2, 0) == null || ((IHTMLTableRow)table.rows.item(2, 0)).cells.length != 2)
                    throw new TracedException("таблица должна состоять из строки с вопросом и строк с двумя колонками - признак правильности и ответ. Вопрос:{0}", questionRow["QuestionText"]);

                // Starts at 1 to skip the question row. Every row is checked again, because the
                // shape check above looked only at row item 2.
                for (int i = 1; i < table.rows.length; i++)
                {
                    try
                    {
                        IHTMLTableRow tr = (IHTMLTableRow)table.rows.item(i, 0);
                        if (tr.cells.length != 2)
                            throw new TracedException("В вопросе этого типа ответы строка ответа должна состоять из двух ячеек: признак правильности и текст ответа.");

                        // Any non-blank text in the first cell marks the answer right, whatever it
                        // says: "+" or "x" gives true, and an empty or whitespace-only cell gives
                        // false. A null innerText counts as empty.
                        bool isRightVal = (((IHTMLElement)tr.cells.item(0, 0)).innerText ?? "").Trim().ToLower().Trim() != "";
                        string answerText = parseHTML((IHTMLElement)tr.cells.item(1, 0));

                        DataRow row;
                        row = Node.Table.DataSet.Tables["Answer"].NewRow();
                        row["AnswerID"] = Guid.NewGuid();
                        row["NodeID"] = Node.NodeID;
                        row["IsRight"] = isRightVal;
                        row["AnswerText"] = answerText;
                        Node.Table.DataSet.Tables["Answer"].Rows.Add(row);
                    }
                    catch (Exception ex)
                    {
                        // Errors in one answer row, including the two-cell check above, are
                        // rethrown with the question text and the original exception attached.
                        throw new TracedException(rsErrors.ManyFromManyError, questionRow["QuestionText"], ex);
                    }
                }

                return index += 1;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion implementation INodeLoader
    }
}

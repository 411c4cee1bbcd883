using System;
using System.Data;
using System.Linq;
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
    /// <summary>
    /// Loads a node made of an answer list table followed by a link matrix table.
    /// </summary>
    public class TLogicSchemaLoader : TAbstractNodeLoader
    {
        #region implementation INodeLoader

        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexLogicSchema.xsd"));
            dataSet.Merge(ds);
        }


        public override int ParseNodeDataTable(NorlavexScormData.NodeRow Node, int ElementIndex, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
        {
            ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");

            IHTMLTable table = (IHTMLTable)elements[ElementIndex];

            int cnt_answer = 0;

            for (int i = 0; i < table.rows.length; i++)
            {
                IHTMLTableRow tr = (IHTMLTableRow)table.rows.item(i, 0);
                // Positions are 1-based and follow row order. The matrix headers refer to answers
                // by these numbers.
                cnt_answer += 1;

                // The answer text sits in the second cell. The first cell is not read.
                string answerText = parseHTML((IHTMLElement)tr.cells.item(1, 0));

                DataRow dRow;
                dRow = Node.Table.DataSet.Tables["Answer"].NewRow();
                dRow["AnswerID"] = Guid.NewGuid();
                dRow["NodeID"] = Node.NodeID;
                dRow["AnswerText"] = answerText;
                dRow["Position"] = cnt_answer;
                Node.Table.DataSet.Tables["Answer"].Rows.Add(dRow);
            }

            IHTMLTable tMatrix = null;
            ElementIndex += 1;

            // The matrix is the first table after the answer list. Elements between them are
            // skipped.
            for (; ElementIndex < elements.Length; ElementIndex++)
            {
                if (elements[ElementIndex] is IHTMLTable)
                {
                    tMatrix = (IHTMLTable)elements[ElementIndex];
                    break;
                }
            }

            if (tMatrix == null)
                throw new TracedException(rsErrors.MatrixTableNotFound);

            // Первая строка и первый столбец - заголовки
            if (tMatrix.rows.length <= cnt_answer)
                throw new TracedException(rsErrors.MatrixTableWrong, "Количество строк должно быть " + (table.rows.length + 1).ToString());

            var row = (IHTMLTableRow)tMatrix.rows.item(0, 0);

            // Only rows 1 to cnt_answer are read. Extra rows are ignored.
            for (int rt = 1; rt < cnt_answer + 1; rt++)
            {
                var tr = (IHTMLTableRow)tMatrix.rows.item(rt, 0);

                if (tr.cells.length <= cnt_answer)
                    throw new TracedException(rsErrors.MatrixTableWrong, "Количество столбцов должно быть " + (table.rows.length + 1).ToString());

                var FirstAnswerRow = SearchAnswerRow(Node, (IHTMLElement)tr.cells.item(0, 0));

                // Every non-blank cell links the answer named in its row header to the answer
                // named in its column header. The mark itself is not read.
                for (int ct = 1; ct < tr.cells.length; ct++)
                {
                    if ((tr.cells.item(ct, 0) as IHTMLElement).innerText.Trim() != "")
                    {
                        var SecondAnswerRow = SearchAnswerRow(Node, (IHTMLElement)row.cells.item(ct, 0));

                        var dRow = Node.Table.DataSet.Tables["AnswerLink"].NewRow();
                        dRow["FirstAnswerID"] = FirstAnswerRow["AnswerID"];
                        dRow["SecondAnswerID"] = SecondAnswerRow["AnswerID"];

                        Node.Table.DataSet.Tables["AnswerLink"].Rows.Add(dRow);                        
                    }
                }
            }

            // Returns the index after the matrix table, not after the answer list.
            return ElementIndex += 1;
        }

        #endregion implementation INodeLoader


        /// <summary>
        /// Finds this node's answer whose Position equals the number in the header cell. Text that
        /// is not an integer, or a number that matches no single answer, stops the load.
        /// </summary>
        private static DataRow SearchAnswerRow(NorlavexScormData.NodeRow Node, IHTMLElement Cell)
        {
            int index = 0;

            if (!int.TryParse(Cell.innerText.Trim(), out index))
                throw new TracedException(rsErrors.AnswerIndexIsWrong, Cell.innerText.Trim());

            var rows = Node.Table.DataSet.Tables["Answer"].Select(String.Format("NodeID='{0}' AND Position='{1}'", Node.NodeID, index));

            if (rows.Length != 1)
                throw new TracedException(rsErrors.AnswerIndexNotFound, index);

            var row = rows[0];

            return row;
        }
    }
}

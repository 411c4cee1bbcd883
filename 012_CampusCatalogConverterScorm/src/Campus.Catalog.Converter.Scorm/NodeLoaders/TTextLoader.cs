/*
 * Loads a plain text node. The first cell of the table's first row is run through parseHTML and
 * stored as the HTMLText of one "TextData" row tied to the node. InitializeDataSetStructure
 * supplies the TextData table by merging a NorlavexText DataSet, so it must run before parsing.
 */
using System;
using System.Data;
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
    public class TTextLoader : TAbstractNodeLoader
    {                
        #region implementation INodeLoader
                
        public override int ParseNodeDataTable(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
        {
            ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");

            // Only row 0, cell 0 is read; any other rows or cells are ignored.
            IHTMLTable table = (IHTMLTable)elements[index];
            IHTMLTableRow row1 = (IHTMLTableRow)table.rows.item(0, 0);
            IHTMLTableCell cell1 = (IHTMLTableCell)row1.cells.item(0, 0);

            DataRow row = Node.Table.DataSet.Tables["TextData"].NewRow();
            row["HTMLText"] = parseHTML((IHTMLElement)cell1);
            row["NodeID"] = Node.NodeID;
            Node.Table.DataSet.Tables["TextData"].Rows.Add(row);

            return index += 1;
        }


        public override int ParseAttributesTable(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements)
        {
            // The attributes table is not read. The cast only requires the element to be a table,
            // and the index then moves past it.
            IHTMLTable table = (IHTMLTable)elements[index];

            return index += 1;
        }

        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            // Uses a typed DataSet instance rather than a schema file to bring in the TextData
            // table.
            DataSet ds = new NorlavexText();
            dataSet.Merge(ds);
        }

        #endregion implementation INodeLoader
    }
}

/*
 * Turns a node table from the parsed HTML into one row of the "AdditionalFile" table. Two-cell
 * rows are label/value pairs that set the audio file name and an image file name, and a one-cell
 * row sets the HTML text. ParseNodeDataTable looks that table up by name, so
 * InitializeDataSetStructure must have merged the additional-files schema into the shared DataSet
 * beforehand. Each named file is resolved beside the input file and must exist, or parsing stops
 * with a file-not-found error.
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

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TAudioWavLoader : TAbstractNodeLoader
    {
        #region implementation INodeLoader
        /// <summary>
        /// Reads the schema file from the Data folder under the application base path into a
        /// scratch DataSet, then merges it into the shared one so the "AdditionalFile" table can be
        /// found by name later.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexAdditionalFiles.xsd"));            
            dataSet.Merge(ds);
        }


        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");

            IHTMLTable table = (IHTMLTable)elements[index];

            // One row collects the whole table and is added only after the loop. A label that
            // never appears leaves its column unset, and a repeated label overwrites, so the last
            // one wins.
            var row = Node.Table.DataSet.Tables["AdditionalFile"].NewRow();

            for (int i = 0; i < table.rows.length; i++)
            {
                IHTMLTableRow tr = (IHTMLTableRow)table.rows.item(i, 0);
                IHTMLTableCell cell_1 = (IHTMLTableCell)tr.cells.item(0, 0);

                if (tr.cells.length == 2)
                {
                    // Labels match after lower-casing and trimming, so " Имя аудио файла " still
                    // matches; labels not listed here are ignored.
                    switch (((IHTMLElement)cell_1).innerText.ToLower().Trim())
                    {
                        case "имя аудио файла":

                            row["FileName"] = (tr.cells.item(1, 0) as IHTMLElement).innerText.Trim();

                            // The name is resolved against the input file's folder: input
                            // C:\in\lesson.htm with cell text a.wav gives C:\in\a.wav. An absolute
                            // name in the cell replaces the folder, as Path.Combine does with
                            // rooted paths.
                            string filename = Path.Combine(Path.GetDirectoryName(inFileName), (string)row["FileName"]);

                            if (!File.Exists(filename))
                            {
                                throw new TracedException(rsErrors.FileNotFound, filename);
                            }
    
                            break;

                        case "изображение":

                            row["ImageFileName"] =  (tr.cells.item(1, 0) as IHTMLElement).innerText.Trim();

                            string img_filename = Path.Combine(Path.GetDirectoryName(inFileName), (string)row["ImageFileName"]);

                            if (!File.Exists(img_filename))
                            {
                                throw new TracedException(rsErrors.FileNotFound, img_filename);
                            }

                            break;
                    }
                }

                // A one-cell row is taken as the node's HTML text; if several such rows exist, the
                // last one wins.
                if (tr.cells.length == 1)
                {                    
                    row["HTMLText"] = parseHTML((IHTMLElement)cell_1);
                }
            }

            row["NodeID"] = Node.NodeID;
            Node.Table.DataSet.Tables["AdditionalFile"].Rows.Add(row);

            // Returns the index of the element after this table, so the caller's walk moves past
            // the single element consumed.
            return index += 1;
        }

        #endregion implementation INodeLoader
    }    
}

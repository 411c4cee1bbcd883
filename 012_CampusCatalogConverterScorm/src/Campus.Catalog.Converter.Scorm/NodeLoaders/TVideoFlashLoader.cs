/*
 * Loads a video node table into one "AdditionalFile" row. Labelled rows give the video file name,
 * which must exist beside the input file, and a caption. ParseNodeDataTable forwards to LoadNode,
 * which checks its arguments and the element type, merges the additional-files schema itself and
 * then reads the label/value rows. The caller's index advances past the table.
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
    public class TVideoFlashLoader : TAbstractNodeLoader
    {
        #region implementation INodeLoader

        /// <summary>
        /// Merges the additional-files schema; LoadNode also calls this, so the table is present
        /// even when no earlier setup ran.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet ds = new DataSet();
            ds.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexAdditionalFiles.xsd"));            
            dataSet.Merge(ds);
        }


        // таблицу узла разбирает LoadNode целиком
        public override int ParseNodeDataTable(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
        {
            // The result, including LoadNode's argument checks and the advanced index, is returned
            // unchanged.
            return LoadNode(Node, index, elements, inFileName, TrainingProduct, outputPath);
        }

        public override int LoadNode(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
        {
            ParamMissedException.CheckParam(Node, "LoadNode", "Node");
            ParamMissedException.CheckParam(elements, "LoadNode", "elements");

            // Valid indexes run from 0 to elements.Length - 1; anything else is reported with the
            // bad index.
            if (index < 0 || index >= elements.Length)
                throw new TracedException(rsErrors.WrongCollectionIndex, index);

            if (!(elements[index] is IHTMLTable))
                throw new TracedException("Ожидаемый элемент дожен быть таблицей.");

            // Merging here makes the "AdditionalFile" lookup below independent of whether the
            // caller ran InitializeDataSetStructure.
            InitializeDataSetStructure(Node.Table.DataSet);

            var table = (IHTMLTable)elements[index];
            var row = Node.Table.DataSet.Tables["AdditionalFile"].NewRow();

            // Unlike the two-cell check in the audio loader, every row's first cell is matched
            // here after lower-casing and trimming. Unknown labels are skipped, and a repeated
            // label overwrites, so the last one wins.
            for (int i = 0; i < table.rows.length; i++)
            {
                IHTMLTableRow tr = (IHTMLTableRow)table.rows.item(i, 0);
                IHTMLTableCell cell_1 = (IHTMLTableCell)tr.cells.item(0, 0);
                
                switch (((IHTMLElement)cell_1).innerText.ToLower().Trim())
                {
                    // Either label sets the file name. It is resolved against the input file's
                    // folder, so input C:\in\a.htm with v.flv checks C:\in\v.flv.
                    case "имя видео файла":
                    case "имя файла":

                        row["FileName"] = (tr.cells.item(1, 0) as IHTMLElement).innerText.Trim();

                        string filename = Path.Combine(Path.GetDirectoryName(inFileName), (string)row["FileName"]);

                        if (!File.Exists(filename))
                        {
                            throw new TracedException(rsErrors.FileNotFound, filename);
                        }

                        break;
          
                    case "подпись к файлу":
                        // The caption comes from the first child element of the value cell, not
                        // the whole cell, so markup after that child, such as a second paragraph,
                        // is not read.
                        row["HTMLText"] = parseHTML((IHTMLElement)((tr.cells.item(1, 0) as IHTMLElement).children as IHTMLElementCollection).item(0, 0));
                        break;
                }
            }

            // The row is added even when neither label appeared, leaving those columns unset.
            row["NodeID"] = Node.NodeID;            
            Node.Table.DataSet.Tables["AdditionalFile"].Rows.Add(row);
            
            return index += 1;
        }

        #endregion implementation INodeLoader
    }
}

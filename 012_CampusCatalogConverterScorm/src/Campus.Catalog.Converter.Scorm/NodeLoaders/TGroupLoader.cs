/*
 * Handles group nodes, which carry no content of their own. LoadNode either hands a table at the
 * current position to ParseAttributesTable or steps over any other element. The attributes table
 * may record a profile code for the node in a "Profile" table, which is merged into the shared
 * DataSet only when first needed. Each path advances the element index by one, so the caller's
 * walk over the element array keeps moving.
 */
using System;
using System.Data;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using mshtml;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TGroupLoader : TAbstractNodeLoader
    {
        /// <summary>
        /// Looked up from the controller's service registry on every access; nothing is cached.
        /// </summary>
        private IDiscipThemeCoordinator discipCoordinator { get { return Controller.Services.GetService<IDiscipThemeCoordinator>(); } }

        #region implementation INodeLoader    

        /// <summary>
        /// Nothing to merge up front, because the only table this loader writes, Profile, is merged
        /// on demand in ParseAttributesTable.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet){}


        public override int LoadNode(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
        {
            IHTMLElement element = elements[index];

            // A null slot is reported with its index instead of being stepped over like a
            // non-table element.
            if (element == null)
                throw new TracedException(rsErrors.ElementNotFound, index);

            if (element is IHTMLTable)
            {
                index = ParseAttributesTable(Node, index, elements);
                return index;

            }
            else
                return index += 1;
        }


        public override int ParseAttributesTable(Campus.Catalog.Converter.Scorm.Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements)
        {
            IHTMLTable table = (IHTMLTable)elements[index];

            // Only the second row (item 1) is checked. Its first cell, lower-cased but not
            // trimmed, must equal "код профиля" exactly, so a stray space means no profile is
            // recorded. The code itself is read from the second cell of that row.
            if ((IHTMLTableRow)table.rows.item(1, 0) != null && (((IHTMLTableRow)table.rows.item(1, 0)).cells.item(0, 0) as IHTMLElement).innerText.ToLowerInvariant() == "код профиля")
            {
                try
                {
                    var row1 = (IHTMLTableRow)table.rows.item(1, 0);
                    string ProfileCode = parseHTML((IHTMLElement)row1.cells.item(1, 0));

                    // The Profile table is brought in by merging a new NorlavexTask DataSet, and
                    // only if the shared DataSet lacks it.
                    if (!Node.Table.DataSet.Tables.Contains("Profile"))
                    {
                        var datasetTask = new NorlavexTask();
                        Node.Table.DataSet.Merge(datasetTask);
                    }

                    var dRow = Node.Table.DataSet.Tables["Profile"].NewRow();
                    dRow["NodeID"] = Node.NodeID;
                    dRow["Code"] = ProfileCode;
                    Node.Table.DataSet.Tables["Profile"].Rows.Add(dRow);
                }
                catch (Exception ex)
                {
                    // Any failure while reading the cells or adding the row is rethrown as a task
                    // error that carries the original exception.
                    throw new TracedException(rsErrors.TaskError, 1, ex);
                }
            }

            return index += 1;
        }


        /// <summary>
        /// Group nodes have no data table to parse, so this only steps past the current element.
        /// </summary>
        public override int ParseNodeDataTable(Campus.Catalog.Converter.Scorm.Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
        {
            return index += 1;
        }

        #endregion implementation INodeLoader

    }
}

/*
 * Reads a one-column word list table into ThesauriusWord rows, one per table row, and merges them
 * into the node's data set.
 */
using System;
using System.Data;
using mshtml;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;
using System.Diagnostics;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TThesauriusLoader : TAbstractNodeLoader
    {
        /// <summary>
        /// Merges an empty dsThesaurius typed data set so that the ThesauriusWord table exists in
        /// the shared one.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            dsThesaurius _dsThesaurius = new dsThesaurius();
            dataSet.Merge(_dsThesaurius);
        }

        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            try
            {
                dsThesaurius _dsThesaurius = new dsThesaurius();

                IHTMLTable table = elements[index] as IHTMLTable;

                if (table == null)
                {
                    throw new TracedException("Ожидается таблица с вопросом."); 
                }

                // Each row's first cell gives one word, and OrderNumber is the zero-based row
                // index, so the first word gets 0. Every word read is also written to the trace
                // output.
                for (int i = 0; i < table.rows.length; i++)
                {
                    DataRow _row = _dsThesaurius.Tables["ThesauriusWord"].NewRow();
                    _row["ThesauriusWordID"] = Guid.NewGuid();
                    _row["NodeID"] = Node.NodeID;
                    _row["OrderNumber"] = i;
                    _row["Word"] = ((table.rows.item(i) as IHTMLTableRow).cells.item(0) as IHTMLElement).innerText;
                    _dsThesaurius.Tables["ThesauriusWord"].Rows.Add(_row);
                    Trace.Write("Считано слово словаря: " + _row["Word"]); 
                }
                
                // Merged only after all rows are read, so an error leaves none of these rows in
                // the node's data set.
                Node.Table.DataSet.Merge(_dsThesaurius);

                return ++index;
            }
            catch (Exception Ex)
            {
                throw new TracedException("При разборе задания типа 'семантический вопрос' произошла ошибка.", Ex);
            }
        }
    }
}

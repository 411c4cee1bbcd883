/*
 * Loads a webinar's question list from an HTML table in a converted document.
 * InitializeDataSetStructure merges the webinar dataset schema into the shared dataset.
 * ParseNodeDataTable reads the table at the given element index, one question per two-cell row,
 * replaces the product's stored questions through the repository, merges the rows into the node's
 * dataset and returns the next element index.
 */
using System;
using System.Data;
using mshtml;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;
using System.Xml.Schema;
using Campus.BaseEngine.DataAccess;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TWebinarLoader : TAbstractNodeLoader
    {
        /// <summary>
        /// Merging an empty NorlavexWebinar adds its tables, so later merges of filled instances
        /// fit the shared dataset.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            NorlavexWebinar _NorlavexWebinar = new NorlavexWebinar();
            dataSet.Merge(_NorlavexWebinar);
        }

        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            try
            {
                NorlavexWebinar _norlavexWebinar = new NorlavexWebinar();

                // Any element other than a table gives null here and fails below.
                IHTMLTable table = elements[index] as IHTMLTable;

                int RowNumber = 0;
                if (table == null)
                {
                    throw new TracedException("Ожидается таблица с вопросом."); 
                }

                foreach(IHTMLTableRow row in table.rows)
                {
                    RowNumber++; 
                    // One bad row aborts the whole parse, so no question from this table is saved.
                    if (row.cells.length != 2)
                    {
                        throw new TracedException("строка '{0}' содержит {1} стоблцов, должно быть 2.",
                            (row as IHTMLElement).innerText, row.cells.length);
                    }

                    // Int16.Parse throws on a non-numeric or out-of-range first cell, such as
                    // 40000, which also aborts the parse.
                    _norlavexWebinar.WebinarQuestion.AddWebinarQuestionRow(
                        Int16.Parse((row.cells.item(0) as IHTMLElement).innerText), // номер в последовательности
                        (row.cells.item(1) as IHTMLElement).innerText,              // урл
                        TrainingProduct.TPID);                                      // id вебинара
                }

                //удаляем вопросы из таблицы (после разбора: при ошибке в таблице прежние вопросы остаются)
                Controller.Services.GetService<IWebinarQuestionRepository>().ClearQuestions(TrainingProduct.TPID);
                // The clear runs first, so the stored questions match exactly the rows just
                // parsed.
                Controller.Services.GetService<IWebinarQuestionRepository>().SaveToDB(_norlavexWebinar.WebinarQuestion);

                Node.Table.DataSet.Merge(_norlavexWebinar);

                // The table takes exactly one element, so parsing continues at index + 1.
                return ++index;
            }
            catch (Exception Ex)
            {
                // Every failure is wrapped, including the table-shape errors thrown above.
                throw new WebinarParseException(Ex);
            }
        }
    }
    public class WebinarParseException : Exception
    {
        public WebinarParseException(Exception ex)
            : base("Ошибка при обработке вебинара", ex) 
        { }
    }
}

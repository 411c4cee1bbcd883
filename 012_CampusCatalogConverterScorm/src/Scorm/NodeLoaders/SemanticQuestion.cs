/*
 * Reads a spoken-text question and its single answer from two tables, skipping any paragraph
 * elements between them, and merges the resulting rows into the node's data set.
 */
using System;
using System.Data;
using mshtml;
using Campus.Catalog.Converter.Scorm;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TSemanticQuestion : TAbstractNodeLoader
    {

        /// <summary>
        /// Merges an empty NorlavexManyFromMany typed data set so that its tables exist in the
        /// shared one.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            NorlavexManyFromMany _NorlavexManyFromMany = new NorlavexManyFromMany();
            dataSet.Merge(_NorlavexManyFromMany);
        }

        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            try
            {
                // Rows are built in a private data set and merged only at the end, so a failure
                // partway leaves the node's data set without them.
                NorlavexManyFromMany _norlavexSemanticQuestion = new NorlavexManyFromMany();

                NorlavexManyFromMany.QuestionRow questionRow = _norlavexSemanticQuestion.Question.NewQuestionRow();
                questionRow.NodeID = new Guid(Node.NodeID);

                IHTMLTable table = elements[index] as IHTMLTable;

                if (table == null)
                {
                    throw new TracedException("Ожидается таблица с вопросом.");
                }

                // Exactly two rows are required: row 0 is read as plain text into VerbText, and
                // row 1 as HTML into QuestionText.
                if (table.rows.length != 2)
                {
                    throw new TracedException("Таблица с вопросом должна содержать две строки - текст для воспроизведения голосом и отображаемый текст с форматированием и картинками."); 
                }

                questionRow.QuestionText = ((table.rows.item(1, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement).innerHTML;
                questionRow.VerbText = ((table.rows.item(0, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement).innerText;

                // Moves past the question table and any following paragraphs; if elements runs out
                // first, the out-of-range index is caught and wrapped.
                index++;
                while (elements[index] is IHTMLParaElement) index++; 

                
                table = elements[index] as IHTMLTable;
                if (table == null)
                {
                    throw new TracedException("Ожидается таблица с ответом.");
                }

                // The answer table must be a single cell, whose plain text becomes the one answer.
                if (table.rows.length != 1 || (table.rows.item(0, 0) as IHTMLTableRow).cells.length != 1)
                {
                    throw new TracedException("Таблица с ответом должна содержать одну ячейку.");
                }

                NorlavexManyFromMany.AnswerRow answerRow = _norlavexSemanticQuestion.Answer.NewAnswerRow();
                answerRow.AnswerID = Guid.NewGuid();
                answerRow.NodeID = questionRow.NodeID;
                answerRow.AnswerText = ((table.rows.item(0, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement).innerText;

                _norlavexSemanticQuestion.Question.Rows.Add(questionRow);
                _norlavexSemanticQuestion.Answer.Rows.Add(answerRow);

                Node.Table.DataSet.Merge(_norlavexSemanticQuestion);

                // Returns the index after the answer table, so the question table, the paragraphs
                // and the answer table are all consumed.
                return ++index;
            }
            catch (Exception Ex)
            {
                throw new TracedException("При разборе задания типа 'семантический вопрос' произошла ошибка.", Ex);
            }
        }
    }
}

/*
 * Three loaders that turn a poll table into one Question row plus one Answer row for each further
 * table row. Row 0, cell 0 gives the question text. Every later row must have an exact cell count
 * and supplies the answer text and an optional positive lines count. Three-column layouts also
 * supply an optional positive next-question number. TPollLoader picks the two- or three-column
 * layout from the node's type name, while TPoll7Loader and TPoll9Loader each hard-code one layout.
 * All three merge the same poll schema and consume one element, returning index + 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using mshtml;
using System.IO;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    /// <summary>
    /// Handles both poll layouts in one class, switching on whether the node's type name is "9".
    /// </summary>
    public class TPollLoader : TAbstractNodeLoader
    {
        /// <summary>
        /// Reads Data\NorlavexPoll.xsd under the application base path into a scratch data set and
        /// merges its structure into the shared one; the other two loaders do the same.
        /// </summary>
        public override void InitializeDataSetStructure(System.Data.DataSet dataSet)
        {
            System.Data.DataSet DS = new DataSet();

            DS.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexPoll.xsd"));

            dataSet.Merge(DS);
        }

        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            try
            {
                ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");
                // A direct cast, so a non-table element throws InvalidCastException, which the
                // outer catch rethrows.
                IHTMLTable table = (IHTMLTable)elements[index];
                
                bool isSingleChoice = false;
                // Trim lets a type name with surrounding spaces, such as " 9 ", still select the
                // three-column layout.
                if (Node.NodeTypeRow.TypeName.Trim() == "9")
                    isSingleChoice = true;

                // загружаем вопрос
                DataRow quest = Node.Table.DataSet.Tables["Question"].NewRow();
                quest["NodeID"] = Node.NodeID;
                // Questions are numbered by how many Question rows the shared table already holds
                // across all nodes: with 4 rows present, this question gets 5.
                quest["Number"] = Node.Table.DataSet.Tables["Question"].Rows.Count + 1;
                quest["QuestionText"] = parseHTML((table.rows.item(0, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement);                
                // IsSingleChoice is written only when true; for other nodes the column keeps
                // whatever default the schema gives a new row.
                if (isSingleChoice)
                    quest["IsSingleChoice"] = isSingleChoice;

                Node.Table.DataSet.Tables["Question"].Rows.Add(quest);

                // Определяем число ячеек для опроса - для типа 3 это 2 или 3 (если опрос "Поставь +")
                // Если 3 (узел типа 9), то вторая - кол-во строк, 3я - ответ
                // Если 2 (узел типа 7), то первая - кол-во строк, 2я - ответ
                // загружаем ответы                 
                int CellCount, qnCell, ansCell;
                // Cell holding the next-question number in the three-column layout; it is read
                // only when isSingleChoice is true.
                int LinesCell = 0;
                string errorMessage;
                if (isSingleChoice)
                {
                    CellCount = 3;
                    qnCell = 1;
                    ansCell = 2;
                    // The cell-count error text matches the chosen layout, so a bad row reports
                    // the column count that was expected.
                    errorMessage = rsErrors.WrongAnswerCellCount9;
                }
                else
                {
                    CellCount = 2;
                    qnCell = 0;
                    ansCell = 1;
                    errorMessage = rsErrors.WrongAnswerCellCount7;
                }                                    
                // Row 0 is the question, so answers start at row 1 and each answer's Number is its
                // row index: the first answer gets 1.
                for (int i = 1; i < table.rows.length; i++)
                {   
                    try
                    {
                        IHTMLTableRow row = table.rows.item(i, 0) as IHTMLTableRow;                        
                        // Every answer row must have exactly CellCount cells; a single bad row
                        // aborts the whole node.
                        if (row.cells.length != CellCount)
                        {
                            throw new TracedException(errorMessage);
                        }                       
                        string ansText = parseHTML((IHTMLElement)row.cells.item(ansCell, 0)); ;
                        int? lines = null;
                        int? nextquestion = null;

                        // Количество строк для формирования бланка
                        string sLines = (row.cells.item(qnCell, 0) as IHTMLElement).innerText.Trim();
                        // An empty lines cell leaves LinesCount unset. "3" parses to 3, while
                        // "abc" raises FormatException and is rethrown with the lines-type
                        // message. "0" or "-1" is rejected as out of range. An OverflowException
                        // is not caught here and goes on to the row-level catch.
                        if (!string.IsNullOrEmpty(sLines))
                        {
                            try
                            {
                                lines = Convert.ToInt32(sLines);
                            }
                            catch (FormatException E)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesType, E);
                            }
                            if (lines.Value <= 0)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesValue);
                            }
                        }

                        // Следующий вопрос
                        if (isSingleChoice)
                        {

                            // The next-question number follows the same rules as the lines count
                            // and reuses its error messages: blank means none, and non-numeric or
                            // non-positive values throw.
                            string sNextQuestion = (row.cells.item(LinesCell, 0) as IHTMLElement).innerText.Trim();
                            if (!string.IsNullOrEmpty(sNextQuestion))
                            {
                                try
                                {
                                    nextquestion = Convert.ToInt32(sNextQuestion);
                                }
                                catch (FormatException E)
                                {
                                    throw new TracedException(rsErrors.WrongAnswerCellLinesType, E);
                                }

                                if (nextquestion.Value <= 0)
                                {
                                    throw new TracedException(rsErrors.WrongAnswerCellLinesValue);
                                }
                            }
                        }

                        // записываем строку в таблицу
                        DataRow ans = Node.Table.DataSet.Tables["Answer"].NewRow();
                        ans["AnswerID"] = Guid.NewGuid();
                        ans["Number"] = i;
                        ans["NodeID"] = Node.NodeID;
                        ans["AnswerText"] = ansText;
                        // The optional columns are written only when a value was given, so
                        // otherwise they stay unset.
                        if (lines.HasValue) ans["LinesCount"] = lines.Value;
                        if (nextquestion.HasValue) ans["NextQuestion"] = nextquestion.Value;
                        
                        Node.Table.DataSet.Tables["Answer"].Rows.Add(ans);

                    }
                    catch (Exception E)
                    {
                        // Any row failure is rethrown with the question text attached, so the
                        // message names the poll that failed.
                        throw new TracedException(rsErrors.NodePollError, quest["QuestionText"], E);
                    }
                }
                
                return ++index;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// Per-key counter shared by every TPollLoader instance, because the class and its
        /// dictionary are static. Current(k) returns 1 the first time a key is seen, and Next(k)
        /// raises the count by one.
        /// </summary>
        private static class NodeIdentity
        {
            public static int Current(int i)
            {
                // Unknown keys are stored with 1 first, so Current never throws for a new key.
                if (!Ident.ContainsKey(i))
                {
                    Ident.Add(i, 1);
                }
                return Ident[i];
            }
            public static void Next(int i)
            {
                // Calling Next on an unseen key first stores 1 through Current, then stores 2.
                Ident[i] = Current(i) + 1;
            }
            private static Dictionary<int, int> Ident = new Dictionary<int, int>();
        }
    }

    /// <summary>
    /// Вопрос с нумерацией ответов
    /// </summary>
    public class TPoll7Loader : TAbstractNodeLoader
    {
        /// <summary>
        /// One counter per loader instance, keyed by training product id; a new TPoll7Loader starts
        /// numbering again from 1.
        /// </summary>
        private NodeIdentity Identity = new NodeIdentity();
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet DS = new DataSet();
            DS.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexPoll.xsd"));
            dataSet.Merge(DS);
        }

        
        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            try
            {
                ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");
                // A direct cast, so a non-table element throws and the outer catch rethrows it.
                IHTMLTable table = (IHTMLTable)elements[index];

                // загружаем вопрос
                DataRow quest = Node.Table.DataSet.Tables["Question"].NewRow();
                quest["NodeID"] = Node.NodeID;
                // The question takes the product's current number and the counter then advances: a
                // product's first and second polls get 1 and 2.
                quest["Number"] = Identity[TrainingProduct.TPID];  Identity.Next(TrainingProduct.TPID);
                quest["QuestionText"] = parseHTML((table.rows.item(0, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement);
                Node.Table.DataSet.Tables["Question"].Rows.Add(quest);

                // загружаем ответы 

                // Хак на вопрос с двумя колонками 
                for (int i = 1; i < table.rows.length; i++)
                {
                    try
                    {
                        IHTMLTableRow TR = (table.rows.item(i, 0) as IHTMLTableRow);
                        // Two cells are required: cell 0 holds the optional lines count and cell 1
                        // the answer text.
                        if (TR.cells.length != 2)
                        {
                            throw new TracedException(rsErrors.WrongAnswerCellCount7);
                        }
                        string ansText = parseHTML((IHTMLElement)TR.cells.item(1, 0));
                        int? lines = null;
                        string sLines = ((TR.cells.item(0, 0) as IHTMLElement).innerText).Trim();
                        // Same lines rules as TPollLoader: blank leaves LinesCount unset, and
                        // non-numeric or non-positive values throw.
                        if (!string.IsNullOrEmpty(sLines))
                        {
                            try
                            {
                                lines = Convert.ToInt32(sLines);
                            }
                            catch (FormatException E)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesType, E);
                            }
                            if (lines.Value <= 0)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesValue);
                            }
                        }

                        // записываем строку в таблицу
                        DataRow ans = Node.Table.DataSet.Tables["Answer"].NewRow();
                        ans["AnswerID"] = Guid.NewGuid();
                        // Answers are numbered by their row index, starting at 1 because row 0 is
                        // the question.
                        ans["Number"] = i;
                        ans["NodeID"] = Node.NodeID;
                        ans["AnswerText"] = ansText;
                        if (lines.HasValue) ans["LinesCount"] = lines.Value;
                        Node.Table.DataSet.Tables["Answer"].Rows.Add(ans);

                    }
                    catch (Exception E)
                    {
                        // A row failure is rethrown with the question text attached.
                        throw new TracedException(rsErrors.NodePollError, quest["QuestionText"], E);
                    }
                }
                return ++index;

            }
            catch (Exception E)
            {
                throw E;
            }

        }


        // для поллов 7 типа - ответ задается не внутренним нумератором бланка, а через тэг OL, куда мы, внутренний нумератор, не вхожи - нумерация перекрывается
        private class NodeIdentity
        {
            /// <summary>
            /// Reading the indexer for a key not seen before inserts 1, so a read alone changes the
            /// dictionary.
            /// </summary>
            public int this[int i]
            {
                get
                {
                    if (!Ident.ContainsKey(i))
                    {
                        Ident.Add(i, 1);
                    }
                    return Ident[i];
                }
            }
            /// <summary>
            /// Advances the key's counter by one; an unseen key goes straight to 2.
            /// </summary>
            public void Next(int i)
            {
                Ident[i] = this[i] + 1;
            }
            private Dictionary<int, int> Ident = new Dictionary<int, int>();
        }
    }
    /// <summary>
    /// Three-column poll: cell 0 holds the next question, cell 1 the lines count and cell 2 the
    /// answer text. Unlike the other two loaders, it sets no question Number.
    /// </summary>
    public class TPoll9Loader : TAbstractNodeLoader
        {
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet DS = new DataSet();
            DS.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexPoll.xsd"));
            dataSet.Merge(DS);
        }

        
        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {
            try
            {
                ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");

                IHTMLTable table = (IHTMLTable)elements[index];

                // загружаем вопрос
                DataRow quest = Node.Table.DataSet.Tables["Question"].NewRow();
                quest["NodeID"] = Node.NodeID;
                quest["QuestionText"] = parseHTML((table.rows.item(0, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement);

                Node.Table.DataSet.Tables["Question"].Rows.Add(quest);

                // загружаем ответы 

                // Хак на вопрос с тремя колонками 
                for (int i = 1; i < table.rows.length; i++)
                {
                    try
                    {
                        IHTMLTableRow TR = (table.rows.item(i, 0) as IHTMLTableRow);
                        // Each answer row needs exactly three cells; otherwise the node fails with
                        // the three-column error.
                        if (TR.cells.length != 3)
                        {
                            throw new TracedException(rsErrors.WrongAnswerCellCount9);
                        }
                        string ansText = parseHTML((IHTMLElement)TR.cells.item(2, 0));
                        int? lines = null;
                        int? nextquestion = null;
                        string sLines = ((TR.cells.item(1, 0) as IHTMLElement).innerText).Trim();
                        if (!string.IsNullOrEmpty(sLines))
                        {
                            try
                            {
                                lines = Convert.ToInt32(sLines);
                            }
                            catch (FormatException E)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesType, E);
                            }
                            if (lines.Value <= 0)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesValue);
                            }
                        }

                        // Следующий вопрос
                        string sNextQuestion = ((TR.cells.item(0, 0) as IHTMLElement).innerText).Trim();
                        // Parsed like the lines count: blank means no next question, while a
                        // non-number or a value of 0 or less throws.
                        if (!string.IsNullOrEmpty(sNextQuestion))
                        {
                            try
                            {
                                nextquestion = Convert.ToInt32(sNextQuestion);
                            }
                            catch (FormatException E)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesType, E);
                            }
                            if (nextquestion.Value <= 0)
                            {
                                throw new TracedException(rsErrors.WrongAnswerCellLinesValue);
                            }
                        }

                        // записываем строку в таблицу
                        DataRow ans = Node.Table.DataSet.Tables["Answer"].NewRow();
                        ans["AnswerID"] = Guid.NewGuid();
                        // The answer number is the row index, so the first answer is 1.
                        ans["Number"] = i;
                        ans["NodeID"] = Node.NodeID;
                        ans["AnswerText"] = ansText;
                        if (lines.HasValue) ans["LinesCount"] = lines.Value;
                        if (nextquestion.HasValue) ans["NextQuestion"] = nextquestion.Value;
                        Node.Table.DataSet.Tables["Answer"].Rows.Add(ans);

                    }
                    catch (Exception E)
                    {
                        // A row failure is rethrown with the question text attached.
                        throw new TracedException(rsErrors.NodePollError, quest["QuestionText"], E);
                    }
                }
                return ++index;

            }
            catch (Exception E)
            {
                throw E;
            }

        }
    }
}

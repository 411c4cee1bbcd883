/*
 * Turns an HTML table into a fill-in-the-form exercise with several parts: the question text, a
 * sample blank, the form body split into numbered blocks, one answer row per curly-brace field,
 * and extra wrong answers taken from the remaining rows. The form cell's HTML is cut into
 * paragraph intervals held in an IntervalCollection. Each square-bracket region is widened to
 * whole paragraphs, so a block never splits a paragraph. AddBlock writes each block and its field
 * answers, and shares a running answer number with the caller through a ref parameter. Interval<T>
 * supplies the overlap-based ordering that lets the collection find which paragraph holds a given
 * character offset.
 */
using System;
using System.Text;
using System.Data;
using mshtml;
using Campus.Catalog.Converter.Scorm;
using System.IO;
using Campus.BaseEngine.Utils;
using System.Text.RegularExpressions;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
	/// <summary>
	/// Loader for a node whose content is one table; it consumes that single element and returns
	/// the index of the next one.
	/// </summary>
	public class TFormLoader : TAbstractNodeLoader
	{
		#region TAbstractNodeLoader Members

        /// <summary>
        /// Needs a non-null Node and a table at elements[index] with at least three rows. Row 0
        /// holds the question, row 1 the sample, and row 2 column 1 the form. Column 0 of rows 2
        /// and later holds the wrong answers. Any failure is rethrown wrapped together with a text
        /// excerpt of the table.
        /// </summary>
        public override int ParseNodeDataTable(Data.NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, string outputPath)
        {

            ParamMissedException.CheckParam(Node, "ParseNodeDataTable", "Node");
            // Excerpt of the table text used only in the final error message; it stays empty if
            // reading it fails, because the empty catch below ignores that.
            string O = string.Empty;
            try
            {
                IHTMLTable table = elements[index] as IHTMLTable;
                if (table == null)
                {
                    throw new TracedException(string.Format("Элемент {0} не является таблицей", elements[index].innerText));
                }
                if (table.rows.length < 3)
                {
                    throw new TracedException(string.Format("Неправильный формат таблицы: недостаточное кол-во строк - {0}; элемент: {1}", table.rows.length, elements[index].innerHTML));
                }
                try
                {
                    // The excerpt is capped at 400 characters: a 1000-character table text becomes
                    // its first 400 characters followed by " ...".
                    O = (table as HTMLTableClass).innerText;
                    if (O.Length > 400)
                        O = O.Substring(0, 400) + " ...";
                }
                catch
                { }
                // загружаем текст задания
                DataRow quest = Node.Table.DataSet.Tables["Question"].NewRow();
                // The question row is added to the table only after the sample has also been read,
                // so a failure in either step adds no question row.
                quest["NodeID"] = Node.NodeID;
                try
                {
                    quest["QuestionText"] = parseHTML((table.rows.item(0, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement);
                }
                catch (Exception E)
                {
                    throw new TracedException("Возникла ошибка при определении вопроса задания", E);
                }
                // загружаем образец бланка
                try
                {
                    quest["Sample"] = ((table.rows.item(1, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement).innerHTML;
                }
                catch (Exception E)
                {
                    throw new TracedException("Возникла ошибка при определении образца бланка", E);
                }

                Node.Table.DataSet.Tables["Question"].Rows.Add(quest);
                // загружаем содержимое бланка
                IHTMLElement FormCell = (table.rows.item(2, 0) as IHTMLTableRow).cells.item(1, 0) as IHTMLElement;
                if (FormCell == null)
                {
                    throw new TracedException("В таблице отсутствует второй столбец третьей строки, где должен находится текcт бланка");
                }
                // коллекция интервалов, которые содержат коллекции параграфов, необходима для того чтобы не разрывать поля
                IntervalCollection<int> paragraphs = new IntervalCollection<int>();
                // Each non-greedy match runs from a "<P" to the nearest following "/P>", and its
                // character offsets within the cell's innerHTML become one interval. The
                // collection keeps intervals sorted and throws if a new one overlaps a stored one.
                MatchCollection matches = Regex.Matches(FormCell.innerHTML, @"<P[\S|\s]+?/P>");

                foreach (Match M in matches)
                {
                    paragraphs.Add(new FormParagraph { Begin = M.Index, End = M.Index + M.Length, Text = M.Value });
                }

                // выбираем поля типа [] находим интервалы из параграфов, которые их содержат и которых нет, загружаем варианты ответов из таблицы

                matches = Regex.Matches(FormCell.innerHTML, @"\[[\S|\s]+?\]");
                // qnumber numbers the blocks from 1; ansnumber numbers field answers from 1 across
                // all blocks and is advanced by AddBlock.
                int qnumber = 0, ansnumber = 1, ifrom, ito, rcounter;
                {
                    // Index of the last paragraph already written into a block; -1 means none yet.
                    int lastend = -1; 
                    StringBuilder SB = new StringBuilder();
                    foreach (Match M in matches)
                    {
                        // Index of the paragraph containing the bracket's first character, found
                        // by binary search over the sorted intervals.
                        ifrom = paragraphs.Search(M.Index);
                        // A bracket that begins inside paragraphs already emitted by an earlier
                        // bracketed block adds nothing new, so it is skipped.
                        if (ifrom <= lastend)
                            continue;
                        // Paragraphs between the last emitted one and this bracket first form a
                        // plain, unshuffled block. Example: with lastend -1 and ifrom 2,
                        // paragraphs 0 and 1 become one block.
                        if (ifrom - lastend > 1)
                        {
                            SB.Length = 0;
                            for (rcounter = lastend + 1; rcounter < ifrom; rcounter++)
                                SB.Append(((FormParagraph)paragraphs[rcounter]).Text);
                            AddBlock(Node, ++qnumber, ref ansnumber, SB.ToString(), false);
                        }
                        // в какой интервал попала правая граница?
                        ito = paragraphs.Search(M.Index + M.Length);
                        // The paragraphs from the bracket's start paragraph to its end paragraph,
                        // inclusive, form one block flagged as shuffled. A bracket running from
                        // paragraph 2 into paragraph 3 gives a block of paragraphs 2-3, and
                        // lastend becomes 3. The square brackets themselves stay in the text.
                        SB.Length = 0;
                        for (rcounter = ifrom; rcounter <= ito; rcounter++)
                            SB.Append(((FormParagraph)paragraphs[rcounter]).Text);
                        AddBlock(Node, ++qnumber, ref ansnumber, SB.ToString(), true);
                        lastend = ito;
                    }
                    // Whatever follows the last bracketed block becomes the final unshuffled
                    // block; it is added even when no paragraphs remain, with empty text. With no
                    // brackets at all, every paragraph lands in this one block.
                    SB.Length = 0;
                    for (rcounter = lastend + 1; rcounter < paragraphs.Count; rcounter++)
                        SB.Append(((FormParagraph)paragraphs[rcounter]).Text);
                    AddBlock(Node, ++qnumber, ref ansnumber, SB.ToString(), false);
                    {
                        // Each curly-brace field yields one correct answer, so ansnumber - 1 is
                        // the field count; 3 fields leave ansnumber at 4.
                        int CorAnsCnt = ansnumber - 1;
                        {
                            // в оставшихся строчках ищем неправильные ответы
                            {
                                int WrAnsCnt = 0;
                                {
                                    {
                                        {
                                            // Column 0 of each row from index 2 on is read with
                                            // &nbsp; stripped out. Empty cells are skipped; the
                                            // others become answer rows with no Number.
                                            for (int i = 2; i < table.rows.length; i++)
                                            {
                                                string WrongAnswer = Regex.Replace(
                                                    parseHTML((table.rows.item(i, 0) as IHTMLTableRow).cells.item(0, 0) as IHTMLElement), "&nbsp;", "");
                                                if (!string.IsNullOrEmpty(WrongAnswer))
                                                {
                                                    DataRow Ans = Node.Table.DataSet.Tables["Answer"].NewRow();
                                                    Ans["NodeID"] = Node.NodeID;
                                                    Ans["AnswerID"] = Guid.NewGuid();
                                                    Ans["AnswerText"] = WrongAnswer;
                                                    Node.Table.DataSet.Tables["Answer"].Rows.Add(Ans);
                                                    WrAnsCnt++;
                                                }
                                            }
                                            // At least two wrong answers are required per field: 3
                                            // fields need 6 or more wrong answers, so 5 throws.
                                            if ((CorAnsCnt * 2) > WrAnsCnt)
                                                throw new TracedException(string.Format("Недостаточное количество неправильных ответов: правильных - {0}, неправильных - {1}", CorAnsCnt, WrAnsCnt));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception E)
            {
                throw new TracedException(string.Format("Произошла ошибка конвертации узла типа 12: {0}", O), E);
            }

            // Exactly one element, the table, is consumed.
            return ++index;
        }



		#endregion

		#region TAbstractNodeLoader Members

        /// <summary>
        /// Loads the schema in Data\NorlavexForm.xsd under the application base path into a scratch
        /// data set and merges its structure into the shared one.
        /// </summary>
        public override void InitializeDataSetStructure(DataSet dataSet)
        {
            DataSet DS = new DataSet();

            DS.ReadXmlSchema(Path.Combine(Controller.ApplicationBasePath, "Data", "NorlavexForm.xsd"));

            dataSet.Merge(DS);
        }

		#endregion

        // проставление ответов и полей в узле
        private void AddBlock(Data.NorlavexScormData.NodeRow Node, int number, ref int ansnumber, string text, bool shuffled)
        {
            // запихиваем текст блоков в блоки, ответы в ответы
            Guid BlockID = Guid.NewGuid();
            // Each call adds one Block row with a fresh id; number orders blocks within the node,
            // and shuffled is stored as IsShuffled.
            DataRow Block = Node.Table.DataSet.Tables["Block"].NewRow();
            Block["BlockID"] = BlockID;
            Block["NodeID"] = Node.NodeID;
            // заменяем скобки на поля изменяемого блока
            Block["BlockText"] = Regex.Replace(text, @"{[\S|\s]+?}", @"<span class=""field"">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</span>");
            Block["Number"] = number;
            Block["IsShuffled"] = shuffled;
            Node.Table.DataSet.Tables["Block"].Rows.Add(Block);

            // из скобок создаём ответы					
            MatchCollection matches = Regex.Matches(text, @"{[\S|\s]+?}");
            // Every {...} field in the raw text becomes an answer row, in text order, so the
            // answers line up with the field spans that replaced those fields in BlockText.
            foreach (Match SM in matches)
            {
                DataRow Ans = Node.Table.DataSet.Tables["Answer"].NewRow();
                Ans["AnswerID"] = Guid.NewGuid();
                Ans["NodeID"] = Node.NodeID;
                // Underline tags and underscores are removed, then Substring drops the first and
                // last characters, the braces: "{<u>Smith__</u>}" becomes "{Smith}" and then
                // "Smith".
                string AnsText = Regex.Replace(SM.Value, @"</?[u|U]>", string.Empty).Replace("_", string.Empty);
                Ans["AnswerText"] = AnsText.Substring(1, AnsText.Length - 2);
                // Number takes the shared counter's current value; the post-increment hands the
                // next value back to the caller through ref.
                Ans["Number"] = ansnumber++;
                Node.Table.DataSet.Tables["Answer"].Rows.Add(Ans);
            }

        }

        #region private Interval classes

        /// <summary>
        /// Класс FormParagraph определяет структуру абзаца, который подразумевается как интервал, и текст из этого абзаца
        /// </summary>

        private class FormParagraph : Interval<int>
        {
            /// <summary>
            /// Raw HTML of the paragraph; ParseNodeDataTable concatenates these strings into block
            /// text.
            /// </summary>
            public string Text { get; set; }
            /// <summary>
            /// Debug text such as [0,25]: "&lt;P&gt;...&lt;/P&gt;", combining the interval bounds
            /// with the paragraph HTML.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}: \"{1}\"", base.ToString(), Text);
            }
        }
        #endregion
   


    }

    /// <summary>
    /// Closed interval whose setters keep Begin &lt;= End. Setting Begin past End drags End along,
    /// and setting End below Begin drags Begin along. Initializers must therefore set Begin before
    /// End: {End = 5, Begin = 10} ends up as [10,10].
    /// </summary>
    internal class Interval<T> : IInterval<T>
        where T : IComparable<T>
    {
        #region IInterval<T> Members

        protected T begin;
        protected T end;
        public T Begin
        {
            get { return begin; }

            set
            {
                begin = value;

                if (begin.CompareTo(end) > 0)
                {
                    end = begin;
                }

            }
        }

        public T End
        {
            get { return end; }
            set
            {

                end = value;

                if (end.CompareTo(begin) < 0)
                {
                    begin = end;
                }

            }
        }
        public override string ToString()
        {
            return string.Format("[{0},{1}]", Begin, End);
        }

        #endregion

        #region IComparable<IInterval<T>> Members

        /// <summary>
        /// Any overlap, touching endpoints included, compares as equal; 1 means this interval lies
        /// wholly after other, and -1 wholly before. Against the point [15,15], [10,20] gives 0,
        /// [20,30] gives 1 and [0,12] gives -1. This is what lets BinarySearch find the interval
        /// holding a point.
        /// </summary>
        public int CompareTo(IInterval<T> other)
        {
            T A = Begin;
            if (A.CompareTo(other.End) > 0)
            {
                return 1;
            }

            if (End.CompareTo(other.Begin) < 0)
            {
                return -1;
            }
            return 0;

        }
        #endregion
    }
}

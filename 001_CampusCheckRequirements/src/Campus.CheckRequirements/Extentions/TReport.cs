/*
 * Fills a text template that uses HTML comment markers, in two passes run by the constructor. The
 * first pass swaps each static key for its value. The second pass expands one dynamic area into
 * one block per row. Because static keys are replaced first, they also reach the dynamic area
 * before it is copied. A nested field block inside the area is repeated once per value in a row's
 * Fields array; without it each row fills a single Parameter and Field. The result is left in the
 * public Text field.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Campus.CheckRequirements
{
    public class TReport
    {
        // маркеры начала и завершения блока динамической информации
        private const string BEGIN_DYN = "<!-- #BEGIN_DYNAMIC_AREA# -->";
        private const string END_DYN = "<!-- #END_DYNAMIC_AREA# -->";
        private const string BEGIN_DYN_FIELD = "<!-- #BEGIN_DYNAMIC_FIELD# -->";
        private const string END_DYN_FIELD = "<!-- #END_DYNAMIC_FIELD# -->";
        public string Text;

        public TReport(string Text, TStaticParams StaticParams, TDynamicParams DynamicParams)
        {
            this.Text = Text;
            PrepareStat(StaticParams);
            PrepareDyn(DynamicParams);
        }

        private void PrepareStat(TStaticParams StaticParams)
        {
            // Every key is cast to string, so keys must be strings; Hashtable gives no fixed
            // order, so with overlapping keys the result depends on that order.
            foreach (string str in StaticParams.Keys)
            {
                this.Text = this.Text.Replace(str, StaticParams[str]);
            }
        }

        private void PrepareDyn(TDynamicParams DynamicParams)
        {
            int position = this.Text.IndexOf(BEGIN_DYN); // позиция начального маркера динамической области
            // Nothing changes unless the begin marker is found after the first character of the
            // text.
            if (position > 0)
            {
                int len = this.Text.IndexOf(END_DYN) + END_DYN.Length; // позиция конечного маркера блока динамической информации 
                string dynInfo = string.Empty;
                // The fragment is the trimmed template row between the markers; len points just
                // past the end marker, so the final cut drops both markers.
                string fragment = this.Text.Substring(position + BEGIN_DYN.Length, len - position - BEGIN_DYN.Length - END_DYN.Length).Trim(); // фрагмент отчёта в шаблоне, окружённый маркерами
                int iPos = fragment.IndexOf(BEGIN_DYN_FIELD);
                // A field marker at the very start of the trimmed fragment gives 0 and falls
                // through to the single-field branch.
                if (iPos > 0)
                {
                    int iLen = fragment.IndexOf(END_DYN_FIELD) + END_DYN_FIELD.Length;
                    string iFragment = fragment.Substring(iPos + BEGIN_DYN_FIELD.Length, iLen - iPos - BEGIN_DYN_FIELD.Length - END_DYN_FIELD.Length).Trim();
                    // SortedList yields keys in ascending order, so rows come out in key order;
                    // keys must be ints and are printed one-based.
                    foreach (int num in DynamicParams.Keys)
                    {
                        TDynamicRow row = DynamicParams[num];
                        string iFrag = string.Empty;
                        // Rows here need a Fields array, because the three-string constructor
                        // leaves Fields null; each value yields one copy of the inner fragment,
                        // and {Parameter#} is not filled in this branch.
                        foreach (string value in row.Fields)
                        {
                            iFrag += iFragment.Replace("{Field#}", value);
                        }
                        // The inner block, markers included, is replaced by the joined copies: the
                        // text before iPos, then the copies, then the text after the end field
                        // marker. A row with key 2 prints Number 3.
                        dynInfo = dynInfo + Environment.NewLine + (fragment.Substring(0, iPos) + iFrag + fragment.Substring(iLen)).Replace("{Number#}", (num + 1).ToString()).Replace("{Name#}", row.Name);
                    }
                }
                else 
                {
                    foreach (int num in DynamicParams.Keys)
                    {
                        TDynamicRow row = DynamicParams[num];
                        dynInfo = dynInfo + Environment.NewLine + fragment.Replace("{Number#}", (num + 1).ToString()).Replace("{Name#}", row.Name).Replace("{Parameter#}", row.Parameter).Replace("{Field#}", row.Field);
                    }
                }
                // Each generated row block starts with a newline, and the template row and its
                // markers are removed from the result.
                this.Text = this.Text.Substring(0, position) + dynInfo + this.Text.Substring(len);
            }
        }


        #region Classes

        /// <summary>
        /// Hashtable whose string indexer returns the stored value converted with ToString.
        /// </summary>
        public class TStaticParams : Hashtable
        {
            public string this[string key]
            {
                get { return base[key].ToString(); }
            }
        }

        /// <summary>
        /// One row of dynamic data, holding either a single Field or an array of Fields depending
        /// on the constructor used.
        /// </summary>
        public struct TDynamicRow
        {
            private string name;
            private string parameter;
            private string field;
            private string[] fields;

            public TDynamicRow(string name, string parameter, string field)
            {
                this.name = name;
                this.parameter = parameter;
                this.field = field;
                this.fields = null;
            }

            public TDynamicRow(string name, string parameter, string[] fields)
            {
                this.name = name;
                this.parameter = parameter;
                this.field = string.Empty;
                this.fields = fields;
            }

            public string Name
            {
                get { return name; }
            }

            public string Parameter 
            {
                get { return parameter; }
            }

            public string Field
            {
                get { return field; }
            }

            public string[] Fields
            {
                get { return fields; }
            }
        }

        /// <summary>
        /// SortedList of rows keyed by int; the indexer casts the stored value back to TDynamicRow.
        /// </summary>
        public class TDynamicParams : SortedList
        {
            public TDynamicRow this[int key]
            {
                get { return (TDynamicRow)base[key]; }
            }
        }

        #endregion

    }
}

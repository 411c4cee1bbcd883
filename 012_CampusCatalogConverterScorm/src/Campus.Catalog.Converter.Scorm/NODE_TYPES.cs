/*
 * Groups string constants that name node types: the question and test kinds use digit codes, while
 * the other kinds use text labels.
 */
using System;

namespace Campus.Catalog.Converter.Scorm
{
    public class NODE_TYPES
    {
		public const string HTMLText = "HTMLText";
        public const string GollandskiyTest = "6";
        public const string Group = "группа";
        /// <summary>
        /// The question codes 1 to 5 and the code 6 for GollandskiyTest are all distinct, so each
        /// code matches only one constant.
        /// </summary>
        public const string QuestionOneMany = "1";
        public const string QuestionManyMany = "2";
        public const string QuestionOrder = "5";
        public const string QuestionMatch = "3";
        public const string QuestionOpen = "4";
        public const string Slide = "слайд";
        public const string LogicSchema = "Логическая схема";
        public const string NonHTMLObject = "Бинарные данные";
    }
}

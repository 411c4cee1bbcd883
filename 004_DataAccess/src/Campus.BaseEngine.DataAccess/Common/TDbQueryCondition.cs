/*
 * Renders a condition tree as SQL-like text. Condition picks a template from the shared
 * ConditionsTemplates dictionary, and the two argument texts are formatted into it. An argument
 * that is itself a TDbQueryCondition is rendered recursively, so conditions can nest.
 */
using System.Collections.Generic;

namespace Campus.BaseEngine.DataAccess.Common
{
    public abstract class TDbQueryCondition : IQueryCondition
    {
        /// <summary>
        /// Static and shared by every instance, keyed by Condition. The templates use {0} and {1}
        /// for Arg1 and Arg2, and a Condition with no entry throws KeyNotFoundException when
        /// rendered.
        /// </summary>
        public static IDictionary<string, string> ConditionsTemplates = new Dictionary<string, string>();

        private object _Arg1;
        public object Arg1
        {
            get { return _Arg1; }
            set { _Arg1 = value; }
        }

        private object _Arg2;
        public object Arg2
        {
            get { return _Arg2; }
            set { _Arg2 = value; }
        }

        private string _Condition;
        public string Condition
        {
            get { return _Condition; }
            set { _Condition = value;}
        }

        public virtual string GenerateConditionText()
        {
            string _Arg1Text = "", _Arg2Text = "";
            if (Arg1 != null)
                if (Arg1 is TDbQueryCondition)
                    _Arg1Text = ((TDbQueryCondition)Arg1).GenerateConditionText();
                else
                    _Arg1Text = Arg1.ToString();

            if (Arg2 != null)
                if (Arg2 is TDbQueryCondition)
                    _Arg2Text = ((TDbQueryCondition)Arg2).GenerateConditionText();
                else
                    _Arg2Text = Arg2.ToString();

            // With the template "{0} = {1}", Arg1 "Name" and Arg2 5, the result is "(Name = 5)". A
            // null argument is left as an empty string.
            string _Result = string.Format("(" + ConditionsTemplates[Condition] + ")", _Arg1Text, _Arg2Text);
                
            return _Result;
        }
    }
}

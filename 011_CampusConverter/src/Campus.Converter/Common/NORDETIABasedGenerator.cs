/*
 * Fills a text template with the current training product's property values and returns the
 * resulting string as the step's output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    public class NORDETIABasedGenerator : AbstractProductConverter
    {

        string _template;
        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            string s = _template;

            // Only properties declared on ITrainingProduct are substituted, so "{TPID}.zip" with
            // TPID 42 gives "42.zip"; a null value makes ToString throw, the error is swallowed
            // and that placeholder stays in the text.
            typeof(ITrainingProduct).GetProperties().ToList().ForEach((p) =>
            {
                try
                {
                    s = s.Replace("{" + p.Name + "}", p.GetValue(TrainingProduct, BindingFlags.GetProperty, null, null, null).ToString());
                }
                catch { }

            });

            return s;
        }

        public override void Initialize(string InitializeString)
        {
            _template = InitializeString;
        }
    }
}

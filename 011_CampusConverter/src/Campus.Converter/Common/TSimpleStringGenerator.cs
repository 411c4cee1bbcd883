/*
 * Pipeline step that ignores its input and returns the string given to Initialize on every call,
 * which lets a configured value enter the pipeline as data.
 */
using System;
using System.Collections.Generic;

using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    public class TSimpleStringGenerator : AbstractProductConverter
    {
        private string InitializeString;

        public override object GetData(ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
        {
            return this.InitializeString;
        }

        public override void Initialize(string InitializeString)
        {
            this.InitializeString = InitializeString;
        }
    }
}

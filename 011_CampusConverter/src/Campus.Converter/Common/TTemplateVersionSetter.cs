/*
 * Pipeline step that passes its input through unchanged while recording the version given to
 * Initialize under TemplateVersion in the shared pipeline arguments for later steps.
 */
using System;
using System.Collections.Generic;

using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common
{
    public class TTemplateVersionSetter : AbstractProductConverter
    {
        private string Version;
        public override void Initialize(string InitializeString)
        {
            this.Version = InitializeString;
        }
        public override object GetData(ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
        {
            // With null arguments nothing is recorded; an existing entry is overwritten instead of
            // added, because Add would throw on a duplicate key.
            if (PipeLineArguments != null)
            {
                if (PipeLineArguments.ContainsKey("TemplateVersion"))
                {
                    PipeLineArguments["TemplateVersion"] = this.Version;
                }
                else
                {
                    PipeLineArguments.Add("TemplateVersion", this.Version);
                }
            }
            return InData;
        }
    }
}

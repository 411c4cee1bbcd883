/*
 * Pipeline step that stores the version string from Initialize under TemplateVersion in the shared
 * pipeline arguments and returns its input unchanged.
 */
namespace Campus.Catalog.Converter.Scorm
{
    using System.Collections.Generic;
    using Campus.Catalog.Converter.Common;
    using Campus.Catalog.Converter.Common.Data;

    public class TSetVersionCommand : AbstractProductConverter
    {
        private string TemplateVersion;

        public override void Initialize(string InitializeString)
        {
            this.TemplateVersion = InitializeString;
        }

        public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            // An existing value is overwritten and a missing one is added; a null dictionary is
            // skipped.
            if (PipeLineArguments != null)
            {
                if (PipeLineArguments.ContainsKey("TemplateVersion"))
                {
                    PipeLineArguments["TemplateVersion"] = this.TemplateVersion;
                }
                else
                {
                    PipeLineArguments.Add("TemplateVersion", this.TemplateVersion);
                }
            }

            return InData;
        }
    }
}

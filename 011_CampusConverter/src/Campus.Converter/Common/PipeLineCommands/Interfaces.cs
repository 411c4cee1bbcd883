/*
 * Defines a pipeline command, which gets the training product, the previous step's data and a
 * shared argument dictionary and returns data for the next step, plus validators bound to product
 * kinds.
 */
using System.Collections.Generic;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Common.PipeLineCommands
{
    public interface IPipeLineCommand
    {
        /// <summary>
        /// The argument dictionary is shared by all steps of a run; TTemplateVersionSetter writes
        /// TemplateVersion into it and TZipConverter writes ZipSize.
        /// </summary>
        object GetData( ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments );
        void Initialize( string InitializeString );
        IController Controller { get; set; }
    }

    public interface IPipeLineCommandValidator
    {
        void ValidateStep( int StepType, object DataToValidate, object SourceData );
        void Validate( object DataToValidate, object SourceData );
        void Initialize(string InitializeString);
        int[] TPKindID { get; set; }
        IController Controller { get; set; }
    }

    public interface IPipeLineCommand2
    {
        IPipeLineCommandValidator[] Validators { get; set; }
    }

}

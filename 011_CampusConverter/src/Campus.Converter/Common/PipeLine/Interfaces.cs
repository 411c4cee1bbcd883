/*
 * Describes a versioned pipeline for one product kind: an indexed list of commands that can be
 * added or removed, and GetProduct, which produces the product from a training product, input data
 * and shared arguments.
 */
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common.PipeLineCommands;

namespace Campus.Catalog.Converter.Common.PipeLine
{
    public interface IPipeLine
	{
        object GetProduct( ITrainingProduct TrainingProduct, object InData, System.Collections.Generic.Dictionary<string, object> PipeLineArguments );
        void AddCommand( IPipeLineCommand command );
        int TPKindID { get; }
        string Version { get; set; }
        IPipeLineCommand this[ int i ] { get; }
        int Count { get; }
        void RemoveCommand( IPipeLineCommand command );
	}
}

/*
 * A pipeline converter that does no conversion: it ignores its settings and input and returns the
 * ProductResultPath pipeline argument, which must be present or the indexer throws.
 */
namespace Campus.Learning.Review
{
	using System.Collections.Generic;
	using Campus.BaseEngine.Utils;
	using Campus.Catalog.Converter.Common;
	using Campus.Catalog.Converter.Common.Data;

	public class EmptyLoader : AbstractProductConverter {
		public override void Initialize(string InitializeString) {
			// do nothing
		}

		public override object GetData(ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments) {
			return PipeLineArguments["ProductResultPath"];
		}

	}
}

/*
 * Parses an integer with the current culture's rules, so bad text throws at construction, and
 * reports its kind as Integer.
 */
namespace Campus.CheckRequirements.Common
{
	public class TIntegerParameter : IParameter
	{
		private int parameter;
		public TIntegerParameter(string sParameter)
		{
			this.parameter=int.Parse(sParameter);
		}
		#region Public properties
		public int Parameter
		{
			get{return this.parameter;}
		}
		#endregion

        public DataTypeKind GetDataTypeKind()
        {
            return DataTypeKind.Integer;
        }
	}
}

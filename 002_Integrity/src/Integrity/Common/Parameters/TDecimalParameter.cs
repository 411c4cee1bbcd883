/*
 * Wraps a decimal parsed with the invariant culture, so the text must use a period as its
 * separator, and reports its kind as Decimal.
 */
using System;
using System.Globalization;

namespace Campus.CheckRequirements.Common
{
	public class TDecimalParameter : IParameter
	{
		private decimal parameter;
		public TDecimalParameter(string sParameter)
		{
			this.parameter=decimal.Parse(sParameter, CultureInfo.InvariantCulture);
		}
		#region Public properties
		public decimal Parameter
		{
			get{return this.parameter;}
		}
		#endregion

        public DataTypeKind GetDataTypeKind()
        {
            return DataTypeKind.Decimal;
        }
	}
}

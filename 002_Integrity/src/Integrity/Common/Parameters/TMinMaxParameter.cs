/*
 * Parses text of the form "min;max" into two integers and renders the range for display. A max of
 * -1 stands for no upper bound.
 */
using System;

namespace Campus.CheckRequirements.Common
{
	public class TMinMaxParameter : IParameter
	{
		public struct TParameter
		{
			public int Min;
			public int Max;
		}

		private TParameter parameter;
		public TMinMaxParameter(string sParameter)
		{
			string[] sMinMax = sParameter.Split(";".ToCharArray());
			this.parameter = new TParameter();
			// The text must hold exactly one semicolon; any other count throws ArgumentException
			// carrying the raw text.
			if (sMinMax.Length != 2)
				throw new ArgumentException(sParameter);
			if (!int.TryParse(sMinMax[0],out this.parameter.Min))
				throw new ArgumentException(sParameter);
			if (!int.TryParse(sMinMax[1],out this.parameter.Max))
				throw new ArgumentException(sParameter);
			// For example, "3;-1" gives Min 3 and Max int.MaxValue.
			if (this.parameter.Max==-1)
				this.parameter.Max=int.MaxValue;
		}

		#region Public properties
		public TParameter Parameter
		{
			get{return this.parameter;}
		}
		#endregion

        /// <summary>
        /// When Min &gt;= Max only Min is printed ("5;5" gives "5"). An unbounded range prints "не
        /// менее" followed by Min. Any other range prints "Min-Max", so "2;7" gives "2-7".
        /// </summary>
        public override string ToString()
        {
            if (parameter.Min >= parameter.Max)
                return parameter.Min.ToString();
            else
                if(parameter.Max != int.MaxValue)
                    return string.Format("{0}-{1}", parameter.Min, parameter.Max);
                else
                    return string.Format("не менее {0}", parameter.Min);
        }

        public DataTypeKind GetDataTypeKind()
        {
            return DataTypeKind.MinMax;
        }
	}
}

/*
 * Keeps the parameter text unparsed and adds a font list shared by every instance through a static
 * field. Until Init runs, Fonts is null.
 */
using System.Collections;

namespace Campus.CheckRequirements.Common
{
    public class TFontParameter : IParameter
    {
        private string parameter;

        private static SortedList _Fonts;
        public static void Init(SortedList Fonts)
        {
            // Replaces the shared list for all instances, whether created earlier or later.
            _Fonts = Fonts;
        }


        public TFontParameter(string sParameter)
        {
            parameter = sParameter;
        }

        #region Public properties

        public string Parameter
        {
            get { return parameter; }
        }

        public static SortedList Fonts
        {
            get { return _Fonts; }
        }
        #endregion

        public DataTypeKind GetDataTypeKind()
        {
            return DataTypeKind.Font;
        }
    }
}

/*
 * Checks page margins of a Word XML document against a template value in centimetres. ValidateMar
 * converts the expected value to twips and reads one margin attribute from every w:pgMar element
 * in the whole document through GetValue. It reports each value that lies further than
 * max_difference twips from the target. The four subclasses differ only in which attribute and
 * which phrase they pass to ValidateMar.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// TRequirementMar: базовый класс для проверок отступов;
    /// </summary>
    public class TRequirementMar : TRequirementEmpty
    {
        /// <summary>
        /// max_difference: integer;
        /// </summary>
        private int max_difference;
        /// <summary>
        /// Создание экземпляра;
        /// </summary>
        protected TRequirementMar(): base()
        {
            // Read once per instance from the Space_MaxDifference setting; int.Parse throws if it
            // is not an integer, so construction fails.
            max_difference = int.Parse(GetAttributeValue("Space_MaxDifference"));
        }
        /// <summary>
        /// ValidateMar(DocPart: IDocPart; const Field, ParameterValue, Text: string);
        /// </summary>
        protected TRequirementResult ValidateMar(IDocPart DocPart, string Field, string ParameterValue, string Text)
        {
            TDecimalParameter aParameter = new TDecimalParameter(ParameterValue);
            // Target in twips: for example 2 cm with a factor of 567 gives 1134, and with
            // max_difference 50, margins from 1084 to 1184 pass.
            int Parameter = (int)Math.Round((decimal)SM_TO_TWIPS * aParameter.Parameter);
            int CountError = 0;
            ArrayList ErrorList = new ArrayList();
            foreach (int Value in GetValue(DocPart, Field))
            {
                if (Math.Abs(Value - Parameter) > max_difference)
                {
                    // CountError counts every offending section, while ErrorList keeps each
                    // distinct value once, so two sections at 1701 twips add 2 to the count but
                    // only one "3.00" to the list.
                    CountError++;
                    string s = (Value / 567.0).ToString("F2", CultureInfo.InvariantCulture);
                    if (!ErrorList.Contains(s))
                        ErrorList.Add(s);
                }
            }
            // The values are sorted as strings, so "10.00" comes before "2.00".
            ErrorList.Sort();
            bool Error = ErrorList.Count > 0;
            string[] ErrorInfo = (!Error) ? null : new string[] { "В документе имеется " + CountError.ToString() + 
              "разделов со " + ((ErrorList.Count == 1) ? "значением " + Text + " " + ErrorList[0].ToString() : 
              "значениями " + Text + " " + 
              string.Join(", ", ErrorList.ToArray(typeof(string)) as string[])) + 
              ", что не соответствует требованиям шаблона." };
            // ParameterValue, not the measured values, is passed on as the result value, and no
            // nodes are marked.
            return new TRequirementResult(Error, ParameterValue, ErrorInfo, null);
        }
        /// <summary>
        /// GetValue(DocPart: IDocPart; const Field: string): array of integer;
        /// </summary>
        private int[] GetValue(IDocPart DocPart, string Field)
        {
            TRootDocPart RootDocPart = DocPart.GetRoot() as TRootDocPart;
            XmlNamespaceManager ManagerWord = TRootDocPart.CreateManager(RootDocPart.Node.OwnerDocument);
            ArrayList List = new ArrayList();
            // The query starts at the document root, so the margins of all sections are read
            // whatever part DocPart points to; each element must carry the attribute, or the
            // lookup or int.Parse throws.
            foreach (XmlElement Element in RootDocPart.Node.SelectNodes(@"//w:pgMar", ManagerWord))
            {
                List.Add(int.Parse(Element.Attributes[Field].InnerText));
            }
            return List.ToArray(typeof(int)) as int[];
        }
    }
    /// <summary>
    /// TRequirementMarTop: TRequirementMar;
    /// </summary>
    public class TRequirementMarTop : TRequirementMar 
    { 
        public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue) 
        {
            // Attributes are found by qualified name, so "w:top" matches only when the document
            // uses the w prefix for that attribute.
            return ValidateMar(DocPart, "w:top", ParameterValue, "верхнего отступа");
        }
    };
    /// <summary>
    /// TRequirementMarBottom: TRequirementMar;
    /// </summary>
    public class TRequirementMarBottom : TRequirementMar 
    { 
        public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue) 
        {
            return ValidateMar(DocPart, "w:bottom", ParameterValue, "нижнего отступа");
        }
    };
    /// <summary>
    /// TRequirementMarLeft: TRequirementMar;
    /// </summary>
    public class TRequirementMarLeft : TRequirementMar 
    { 
        public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue) 
        {
            return ValidateMar(DocPart, "w:left", ParameterValue, "левого отступа");
        }
    };
    /// <summary>
    /// TRequirementMarRight: TRequirementMar;
    /// </summary>
    public class TRequirementMarRight : TRequirementMar 
    { 
        public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue) 
        {
            return ValidateMar(DocPart, "w:right", ParameterValue, "правого отступа");
        }
    };
}

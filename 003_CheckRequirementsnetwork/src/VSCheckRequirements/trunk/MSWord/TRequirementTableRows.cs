/*
 * Counts the table rows within a document part whose second cell holds text, and compares that
 * count, as the number of sources, with the range in ParameterValue.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using Campus.CheckRequirements.Common;


namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// TRequirementTableRows;
    /// </summary>
    public class TRequirementTableRows : TRequirementEmpty
    {
        public override TRequirementResult Validate(IDocPart iDocPart, int Parameter, string ParameterValue)
        {
            List<Tuple<XmlNode, string>> invalidNodes = new List<Tuple<XmlNode, string>>();       

            TDocPart DocPart = (TDocPart)iDocPart;
            XmlNamespaceManager ManagerWord = TRootDocPart.CreateManager(DocPart.Node.OwnerDocument);           
            var sources = 0;

            // position() > 0 holds for every row, so all rows of all tables at any depth below the
            // part are taken, header rows included.
            var tables = DocPart.Node.SelectNodes(".//w:tbl/w:tr[position() > 0]", ManagerWord);
            for (int i = 0; i < tables.Count; i++)
            {
                XmlNode row = tables[i];
                int usedText = 0;
                foreach (XmlNode cell in row.SelectNodes("w:tc[position() = 2]//w:t", ManagerWord))
                {
                    usedText += cell.InnerText.Trim().Length;
                }
                // Trimmed lengths of the text runs are summed, so a cell holding just "1" is not
                // counted while "Ab" is.
                if (usedText > 1) sources++;
            }
            
            var result = CreateMinMaxRequirementResult(sources, ParameterValue, "количество источников");
            if (result.Error)
            {
                // Only a table that is a direct child of the part enables the marking, and the
                // part node itself is marked, not the table.
                XmlNode tableNode = DocPart.Node.SelectSingleNode("w:tbl", ManagerWord);
                if (tableNode != null)
                {
                    invalidNodes.Add(new Tuple<XmlNode, string>(DocPart.Node, $"количество источников не соответствует требованиям: {sources}; требуется {ParameterHelper.RangeMessage(new TMinMaxParameter(ParameterValue))}"));
                }
            }
            // Replaces whatever nodes the base result held; the array is empty when there is no
            // error or no direct table.
            result.InvalidNodes = invalidNodes.ToArray();
            return result;
        }
    }
}

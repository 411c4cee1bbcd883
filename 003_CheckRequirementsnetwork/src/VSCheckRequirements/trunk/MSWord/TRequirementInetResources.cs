using System;
using System.Xml;
using System.Collections.Generic;

using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// TRequirementInetResources;
    /// </summary>
    public class TRequirementInetResources : TRequirementEmpty
    {
        public override TRequirementResult Validate(IDocPart iDocPart, int Parameter, string ParameterValue)
        {
            List<Tuple<XmlNode, string>> invalidNodes = new List<Tuple<XmlNode, string>>();
            int num = 0;

            TDocPart DocPart = (TDocPart)iDocPart;
            XmlNamespaceManager ManagerWord = TRootDocPart.CreateManager(DocPart.Node.OwnerDocument);
            XmlNodeList list = DocPart.Node.SelectNodes("w:tbl/w:tr", ManagerWord);
            // Starts at 1 to skip the header row of each table.
            for (int i = 1; i < list.Count; i++)
            {
                XmlElement item = (XmlElement)list[i];
                XmlNodeList cellList = item.SelectNodes(".//w:tc", ManagerWord);
                // Rows with fewer than three cells are neither counted nor reported.
                if (cellList.Count >= 3)
                {
                    bool isErrorCell = false;
                    var value = ((XmlElement)cellList[0]).InnerText;
                    // Any digit anywhere in the first cell is enough, so "item 1" passes.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(value, @"\d+"))
                    {
                        invalidNodes.Add(new Tuple<XmlNode, string>(cellList[0], "ячейка не содержит номера"));
                        isErrorCell = true;
                    }

                    var value3 = ((XmlElement)cellList[2]).InnerText;
                    // Needs a dot followed by at least two non-space characters. For example,
                    // "site.ru" matches and "site.r" does not.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(value3, @"\S+\.\S{2,}"))
                    {
                        invalidNodes.Add(new Tuple<XmlNode, string>(cellList[2], "ячейка не содержит адреса интернет-ресурса"));
                        isErrorCell = true;
                    }
                    if (!isErrorCell)
                        num++;
                }
            }
           
            var result = CreateMinMaxRequirementResult(num, ParameterValue, "количество интернет ресурсов");
            if (result.Error)
            {
                XmlNode tableNode = DocPart.Node.SelectSingleNode("w:tbl", ManagerWord);
                // The count message is attached only when the part holds a table directly.
                if (tableNode != null)
                {
                    invalidNodes.Add(new Tuple<XmlNode, string>(DocPart.Node, $"количество интернет-ресурсов не соответствует требованиям"));
                }
            }
            result.InvalidNodes = invalidNodes.ToArray();
            return result;
        }
    }
}

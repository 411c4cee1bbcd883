/*
 * Estimates a part's page count from its text length. It totals the characters of all w:t runs in
 * the part, divides by SymbolPerPage (1500 unless configured) rounding up, and checks the estimate
 * against the min/max parameter.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementSubPageCount : TRequirementEmpty
  {
    private int SymbolPerPage = 1500;

    public TRequirementSubPageCount()
    {
      try {
        SymbolPerPage = int.Parse(GetAttributeValue("SymbolPerPage"));
      } catch { }
    }

    public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
    {
      TDocPart dp = (TDocPart)DocPart;
      XmlNamespaceManager manager = TRootDocPart.CreateManager(dp.Node.OwnerDocument);
      int res = 0;
      XmlDocument docModif = new XmlDocument();
      string str = string.Format("<root>{0}</root>", dp.Node.InnerXml);
      docModif.LoadXml(str);

      XPathNavigator navigator_modif = ((IXPathNavigable)docModif).CreateNavigator();
      XPathExpression e_modif = navigator_modif.Compile("//w:t");

      e_modif.SetContext(manager);
      XPathNodeIterator it1 = navigator_modif.Select(e_modif);
      while (it1.MoveNext())
      {
        res += it1.Current.Value.Length;
      }

      // Example: 1501 characters at 1500 per page gives 2 pages; a part with no text gives 0.
      int pgCount = (int)Math.Ceiling((double)res / (double)SymbolPerPage);
      TRequirementResult rs = CreateMinMaxRequirementResult(pgCount, ParameterValue, "страниц в структурноц части");
      return rs;
    }
  }
}

/*
 * Estimates the page length of each sub-section in a part and flags an error when the longest and
 * shortest differ by more than DifferenceLimit pages. Each estimate is the total length of the
 * sub-section's w:t texts divided by SymbolPerPage and rounded up. Both settings have defaults and
 * are overridden from configuration by the constructor.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementHeadsHarmony : TRequirementEmpty
  {
    private int DifferenceLimit = 5;
    private int SymbolPerPage = 1500;

    public TRequirementHeadsHarmony()
    {
      // A non-numeric SymbolPerPage throws before DifferenceLimit is read, leaving DifferenceLimit
      // at its default.
      try {
        SymbolPerPage = int.Parse(GetAttributeValue("SymbolPerPage"));
        DifferenceLimit = int.Parse(GetAttributeValue("DifferenceLimit"));
      }
      catch { }
    }

    public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
    {
      TDocPart dp = (TDocPart)DocPart;
      XmlNamespaceManager manager = TRootDocPart.CreateManager(dp.Node.OwnerDocument);
      XmlDocument docModif = new XmlDocument();
      // Wraps the part's inner XML in a new root so that its sub-sections can be selected as
      // direct children of that root.
      string str = string.Format("<root>{0}</root>", dp.Node.InnerXml);
      docModif.LoadXml(str);

      XPathNavigator navigator_modif = ((IXPathNavigable)docModif).CreateNavigator();
      XPathExpression e_modif = navigator_modif.Compile("/*/wx:sub-section");

      e_modif.SetContext(manager);
      ArrayList res = new ArrayList();

      XPathNodeIterator it1 = navigator_modif.Select(e_modif);
      while (it1.MoveNext())
      {
        int countText = 0;
        XPathNodeIterator selChild = it1.Current.SelectDescendants(XPathNodeType.Element, false);
        while (selChild.MoveNext())
        {
          if (selChild.Current.Name == "w:t")
            countText += selChild.Current.Value.Length;
        }
        // Example: 3100 characters at 1500 per page gives ceil(2.07) = 3 pages.
        int pgCount = (int)Math.Ceiling((double)countText / (double)SymbolPerPage);
        res.Add(pgCount);
      }

      // With no sub-sections, min stays int.MaxValue and max stays 0, so the difference is
      // negative and no error is reported.
      int min = int.MaxValue;
      int max = 0;
      for (int i = 0; i < res.Count; i++)
      {
        min = Math.Min(min, (int)res[i]);
        max = Math.Max(max, (int)res[i]);
      }

      if (max - min > DifferenceLimit)
      {
        return new TRequirementResult(true, string.Format("различие не более чем на {0} страниц", DifferenceLimit), new string[]{ string.Format("количество страниц одной главы должно отличаться от другой не более чем на {0} страниц", DifferenceLimit) });
      }

      return new TRequirementResult(false, string.Format("различие не более чем на {0} страниц", DifferenceLimit));
    }
  }
}

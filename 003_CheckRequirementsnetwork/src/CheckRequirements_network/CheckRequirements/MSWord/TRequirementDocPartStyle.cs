/*
 * Checks the heading of each top-level part of the document. When the paragraph style id of a part
 * is found in the root's style table, that style must be named "heading 1". The part's first text
 * run must start with a capital letter and must not end with a period. Each violation sets the
 * error flag and adds a message. The result carries the messages as an array, or null when there
 * are none.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementDocPartStyle: TRequirementEmpty
  {
    public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
    {
      TDocPart dp = (TDocPart)DocPart;
      TRootDocPart rdp = (TRootDocPart)dp.GetRoot();
      XmlNamespaceManager manager = TRootDocPart.CreateManager(dp.Node.OwnerDocument);
      bool isError = false;
      ArrayList keys = new ArrayList((ICollection) rdp.Styles.GetKeyList());
      ArrayList errors = new ArrayList();
      foreach (IDocPart iDp in DocPart.GetRoot().GetChildren())
      {
        // An exception raised while inspecting a part is swallowed by the catch below, which skips
        // that part's remaining checks while the loop moves on to the next part.
        try
        {
          // The first descendant pStyle is used; a part without one skips the style check.
          XmlNode node = (((TDocPart)iDp).Node.SelectSingleNode("descendant::w:pPr/w:pStyle", manager) );
          int kind = ((TDocPart)iDp).GetKind();
          string id = (node == null) ? null : node.Attributes["w:val"].InnerText;
          if (id != null && rdp.Styles.ContainsKey(id))
          {
            TRootDocPart.TNodeStyle style = rdp.Styles[id];
            
            if (style.name != "heading 1")
            {
	            isError = true;
	            errors.Add("Неправильный стиль заголовка структурной части");
            }
          }
         
          // Only the first w:t run is examined, so the text tested is that run trimmed, not
          // necessarily the whole heading.
          node = ((TDocPart)iDp).Node.SelectSingleNode("descendant::w:t", manager);
          string text = (node == null) ? "" : node.InnerText.Trim();
	      if(text.Length > 0)
		  {
	        // A first character whose lowercase form equals itself counts as not capital, so a
	        // leading digit or punctuation mark also triggers this message.
	        if (new string(text[0], 1) == new string(text[0], 1).ToLower())
	        {
	          isError = true;
	          errors.Add("Заголовок структурной части не начинается с заглавной буквы");
	        }
	        if (text[text.Length - 1] == '.')
	        {
	          isError = true;
	          errors.Add("Заголовок структурной части заканчиватся точкой");
	        }
		  }
        }
        catch
        { }
      }
      return new TRequirementResult(isError, "оформление структурных элементов", ((string[])errors.ToArray(typeof(string))).Length == 0 ? null : (string[])errors.ToArray(typeof(string)));
    }
  }
}

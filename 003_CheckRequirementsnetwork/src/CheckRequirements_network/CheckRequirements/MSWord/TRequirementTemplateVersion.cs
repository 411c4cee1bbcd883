/*
 * Reads the template version from a two-column table in the document's first part and reports its
 * major component as the reference value, never flagging an error. GetTable turns the table rows
 * into a map of lowercase keys and values. A document without the version key raises
 * VersionNotFoundException.
 */
using System;
using System.Xml;
using System.Collections;
using System.Data;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementTemplateVersion : TRequirementEmpty
  {
    public override TRequirementResult Validate(IDocPart iDocPart, int Parameter, string ParameterValue)
    {
      Hashtable documentCommonParameters = TRequirementTemplateVersion.GetTable(iDocPart.GetChildren()[0] as TDocPart);

      if (!documentCommonParameters.ContainsKey("версия шаблона"))
        throw new VersionNotFoundException("Данные о версии шаблона не найдены в документе");

      string version = documentCommonParameters["версия шаблона"].ToString();
      // Keeps the text before the first dot, so "3.2" becomes "3". A version that has no dot, or
      // that starts with one, is kept whole.
      if (version.IndexOf(".") > 0)
        version = version.Substring(0, version.IndexOf("."));

      return new TRequirementResult(false, version);
    }

    private static Hashtable GetTable(TDocPart DocPart)
    {
      XmlNamespaceManager manager = TRootDocPart.CreateManager(DocPart.Node.OwnerDocument);
      Hashtable result = new Hashtable();
      foreach (XmlElement rowNode in DocPart.Node.SelectNodes("w:tbl/w:tr", manager))
      {
        ArrayList list = new ArrayList();

        foreach (XmlElement node in rowNode.SelectNodes("w:tc", manager))
          list.Add(TRootDocPart.GetText(node).Trim().ToLower());

        // The first two cells of a row form the key/value pair, trimmed and lowercased; only the
        // first row with a given key is kept.
        if (!result.ContainsKey(list[0]))
          result.Add(list[0], list[1]);
      }
      return result;
    }
  }
}

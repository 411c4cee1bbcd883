/*
 * Checks that the document's top-level parts use only the allowed kinds and appear in the
 * template's order. ParameterValue holds display text, then "|", then the allowed kind numbers in
 * the required order. IsExistsInvalid decides the error flag, and GetDescription builds the
 * Russian messages: one lists disallowed parts and another lists the order violations.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRequirementDocumentStructure : TRequirementEmpty
  {
    public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
    {
      // Example: "a,b|3,5,7" gives refNums [3,5,7] and the reference text "a, b".
      int k = ParameterValue.IndexOf("|");

      ArrayList refNums = new ArrayList();
      // The list after "|" is split on both comma and space characters.
      foreach (string sNum in ParameterValue.Substring(k + 1).Split(", ".ToCharArray()))
        refNums.Add(int.Parse(sNum));

      bool isError = IsExistsInvalid(DocPart, refNums);
      string refValue = ParameterValue.Substring(0, k).Replace(",", ", ");
      string[] descriptions = GetDescription(DocPart, refNums);

      return new TRequirementResult(isError, refValue, descriptions);
    }

    /// <summary>
    /// Each child's kind is mapped to its position in Nums, and positions must never decrease;
    /// repeats of one kind are allowed. Example: with Nums [3,5,7], kinds 3,7,5 give positions
    /// 0,2,1, and 1 &lt; 2 makes the result true. An unknown kind gives -1 and also makes the
    /// result true.
    /// </summary>
    private bool IsExistsInvalid(IDocPart DocPart, ArrayList Nums)
    {
      int prevIndex = -1;
      foreach (IDocPart dp in DocPart.GetRoot().GetChildren())
      {
        int curIndex = Nums.IndexOf(dp.GetKind());
        if (curIndex < 0 || curIndex < prevIndex)
          return true;
        prevIndex = curIndex;
      }
      return false;
    }

    private string[] GetDescription(IDocPart DocPart, ArrayList Nums)
    {
      XmlNamespaceManager manager = TRootDocPart.CreateManager((DocPart as TDocPart).Node.OwnerDocument);
      ArrayList msgs = new ArrayList();

      //сообщения о неправильных частях документа
      ArrayList wrongDocPartInTemplateV2 = new ArrayList();
      foreach (IDocPart dp0 in DocPart.GetRoot().GetChildren())
      {
        TDocPart dp = (TDocPart)dp0;
        if (Nums.IndexOf(dp.GetKind()) < 0)
          wrongDocPartInTemplateV2.Add(TRequirementEmpty.QuotedStr(TRootDocPart.ExtractHeader(dp.Node, manager)));
      }
      if (wrongDocPartInTemplateV2.Count > 0)
        msgs.Add("Используются недопустимые структурные части документа. В шаблоне не разрешено использование " + ((wrongDocPartInTemplateV2.Count == 1) ? "структурной части" : "структурных частей") + " документа " + string.Join(", ", wrongDocPartInTemplateV2.ToArray(typeof(string)) as string[]) + ".");
      //сообщения о плохом порядке частей документа
      ArrayList listK = new ArrayList();
      // Records only the first header seen for each kind position, which is the header named in
      // the order messages.
      Hashtable headerNames = new Hashtable();
      foreach (IDocPart dp0 in DocPart.GetRoot().GetChildren())
      {
        TDocPart dp = (TDocPart)dp0;
        int k = Nums.IndexOf(dp.GetKind());
        if (k >= 0)
        {
          listK.Add(k);
          if (!headerNames.ContainsKey(k))
            headerNames.Add(k, TRequirementEmpty.QuotedStr(TRootDocPart.ExtractHeader(dp.Node, manager)));
        }
      }
      // For each position n2, stores the largest position n1 that appears somewhere after it while
      // being smaller than n2. Example: listK [2,0,1] gives {2:1}.
      Hashtable orderWrongDocPartInTemplateV2 = new Hashtable();
      for (int i = 0; i < listK.Count - 1; i++)
      {
        int n2 = (int)listK[i];
        for (int j = i + 1; j < listK.Count; j++)
        {
          int n1 = (int)listK[j];
          if (n2 > n1)
          {
            if (orderWrongDocPartInTemplateV2.ContainsKey(n2))
              orderWrongDocPartInTemplateV2[n2] = Math.Max((int)orderWrongDocPartInTemplateV2[n2], n1);
            else
              orderWrongDocPartInTemplateV2.Add(n2, n1);
          }
        }
      }
      if (orderWrongDocPartInTemplateV2.Count > 0)
      {
        // Inverts the map so that each earlier-required position keeps the smallest later-required
        // position that preceded it. Continuing the example, {2:1} becomes {1:2}, and the message
        // says header 2 must follow header 1. Hashtable enumeration order is unspecified, so the
        // order of the message fragments is too.
        Hashtable ht = new Hashtable();
        foreach (int n2 in orderWrongDocPartInTemplateV2.Keys)
        {
          if (ht.ContainsKey((int)orderWrongDocPartInTemplateV2[n2]))
            ht[(int)orderWrongDocPartInTemplateV2[n2]] = Math.Min((int)ht[(int)orderWrongDocPartInTemplateV2[n2]], n2);
          else
            ht.Add(((int)orderWrongDocPartInTemplateV2[n2]), n2);
        }
        ArrayList arrayList = new ArrayList();
        foreach (int n1 in ht.Keys)
          arrayList.Add(headerNames[(int)ht[n1]] + " должна следовать за " + headerNames[n1]);
        msgs.Add("Нарушен порядок следования структурных частей документа. В соответствии с шаблоном: " + string.Join(", ", arrayList.ToArray(typeof(string)) as string[]) + ".");
      }

      return (msgs.Count == 0) ? null : msgs.ToArray(typeof(string)) as string[];
    }
  }
}

/*
 * Checks that document text uses one required font size, and reports an error when too many
 * characters are in other sizes. GetFontSizes resolves each run's size from the run's w:sz or its
 * paragraph style and converts half-points to points. It tallies trimmed character counts per size
 * and collects the w:t nodes of runs in other sizes. Validate sums the counts, applies the
 * absolute and percentage limits set in the constructor, and attaches the flagged nodes only on
 * failure. FindWrongText locates off-size runs with a single XPath query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
    public class TRequirementFontSize : TRequirementEmpty
    {
        /// <summary>
        /// Limits on characters in other sizes, read from FontSize_ attributes; a value of 0 or
        /// less turns off the matching check.
        /// </summary>
        int max_count;
        double max_percent;

        struct SearchResult
        {
            /// <summary>
            /// Character counts keyed by size in whole points, sorted ascending.
            /// </summary>
            public SortedList<int, int> FontSizes { get; set; }
            public List<Tuple<XmlNode, string>> InvalidNodes { get; set; }
        }

        public TRequirementFontSize()
        {
            max_count = int.Parse(GetAttributeValue("FontSize_MaxCount"));
            max_percent = double.Parse(GetAttributeValue("FontSize_MaxPercent"), CultureInfo.InvariantCulture);
        }

        public override TRequirementResult Validate(IDocPart DocPart, Int32 Parameter, String ParameterValue)
        {
            // The required size in points, compared directly with the point keys produced by
            // GetFontSizes.
            TIntegerParameter correctSize = new TIntegerParameter(ParameterValue);
            SearchResult r = GetFontSizes(DocPart, correctSize.Parameter);

            int CorrectFontCount = r.FontSizes.Where(p => p.Key == correctSize.Parameter).Sum(p => p.Value);
            int IncorrectFontCount = r.FontSizes.Where(p => p.Key != correctSize.Parameter).Sum(p => p.Value);
            // The inner query picks the off-size keys and the outer one turns them into strings,
            // in ascending order because the list is sorted.
            string[] fsizes = (from p in new List<int>(from p in r.FontSizes where p.Key != correctSize.Parameter select p.Key) select p.ToString()).ToArray();
            
            // Same test as the font check: with max_count 100, for example, 101 off-size
            // characters fail whatever the percentage.
            bool errmax = (max_count > 0 && IncorrectFontCount > max_count) || max_percent > 0 && IncorrectFontCount * 100 > max_percent * (CorrectFontCount + IncorrectFontCount);
            string[] messages = !errmax ? null : new string[] {
                        string.Format("В тексте имеется {0} символов с {1} {2}, что превышает допустимый предел",
                                        IncorrectFontCount,
                                        fsizes.Length == 1 ? "размером шрифта" : "размерами шрифтов",
                                        string.Join(", ", fsizes)) };
            Tuple<XmlNode, string>[] invalidNodes = null;
            if (errmax)
                invalidNodes = r.InvalidNodes.ToArray();
            // ParameterValue is returned as given, not the parsed size.
            return new TRequirementResult(errmax, ParameterValue, messages, invalidNodes);
        }

        SearchResult GetFontSizes(IDocPart DocPart, int fsize)
        {
            SortedList<int, int> FontSizes = new SortedList<int, int>();
            List<Tuple<XmlNode, string>> InvalidNodes = new List<Tuple<XmlNode, string>>();

            TRootDocPart root = DocPart.GetRoot() as TRootDocPart;
            var ns = TRootDocPart.CreateManager(root.Node.OwnerDocument);
            Dictionary<string, XmlNode> cache = new Dictionary<string, XmlNode>();
            // As in the font check, // searches the whole owner document, the first w:p of each
            // sub-section is skipped, and footnote paragraphs are left out.
            IEnumerable paragraphs = ((TDocPart)DocPart).Node.SelectNodes("//wx:sub-section/w:p[position() > 1 and not(ancestor::w:footnote)]", ns);
            foreach (XmlElement p in paragraphs)
            {
                // Stays 0 when the style gives no size or its value does not parse, since TryParse
                // writes 0 on failure; runs without their own w:sz are then tallied under size 0.
                int fontSize = 0;
                var styleId = p.SelectSingleNode("w:pPr/w:pStyle/@w:val", ns);
                XmlNode specFont = null;
                string keyStyleId = styleId != null ? styleId.Value : null;
                // Unstyled paragraphs use the key "" while StyleHelper.FontSize receives null;
                // null results are cached too.
                if (!cache.ContainsKey(keyStyleId ?? ""))
                {
                    cache.Add(keyStyleId ?? "", StyleHelper.FontSize(root.Node, keyStyleId, ns));
                }
                specFont = cache[keyStyleId ?? ""];
                if (specFont != null)
                    int.TryParse(specFont.Value, out fontSize);

                foreach (XmlElement r in p.SelectNodes("w:r[child::w:t]", ns))
                {
                    int symbCount = r.SelectSingleNode("w:t", ns).InnerText.Trim().Length;
                    if (symbCount != 0)
                    {
                        var styleSize = r.SelectSingleNode("w:rPr/w:sz/@w:val", ns);
                        // w:sz is in half-points and integer division rounds down: 28 gives 14 and
                        // 21 gives 10. A non-numeric w:sz makes int.Parse throw.
                        int rSize = (styleSize != null ? int.Parse(styleSize.Value) : fontSize) / 2;
                        int fSymbCount = 0;
                        // A new size is added with 0 and then set to the running total.
                        if (!FontSizes.TryGetValue(rSize, out fSymbCount))
                            FontSizes.Add(rSize, fSymbCount);
                        FontSizes[rSize] = fSymbCount + symbCount;
                        // Проверка
                        if (rSize != fsize)
                        {
                            XmlNode text = r.SelectSingleNode("w:t", ns);
                            InvalidNodes.Add(new Tuple<XmlNode, string>(text, string.Format("шрифт недопустимого размера: {0}", rSize)));
                        }
                    }
                }
            }
            return new SearchResult()
            {
                FontSizes = FontSizes,
                InvalidNodes = InvalidNodes,
            };
        }

        /// <summary>
        /// Finds runs outside footnotes whose rPr has a w:sz other than fsize, compared as the raw
        /// attribute value; runs without w:sz do not match. Every w:t of each such run is reported
        /// with the size halved by integer division.
        /// </summary>
        List<Tuple<XmlNode, string>> FindWrongText(XmlNode node, int fsize)
        {
            List<Tuple<XmlNode, string>> result = new List<Tuple<XmlNode, string>>();
            var ns = TRootDocPart.CreateManager(node.OwnerDocument);
            string q = string.Format(".//w:r[descendant::w:t and not(ancestor::w:footnote)]/w:rPr[w:sz/@w:val != {0}]", fsize);
            foreach (XmlNode rPr in node.SelectNodes(q, ns))
            {
                int size = int.Parse(rPr.SelectSingleNode("w:sz/@w:val", ns).Value);

                foreach (XmlNode t in rPr.SelectNodes("ancestor::w:r/w:t", ns))
                {
                    result.Add(new Tuple<XmlNode, string>(t, string.Format("шрифт недопустимого размера: {0}", size / 2)));
                }
            }
            return result;
        }
    }
}

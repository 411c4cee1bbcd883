/*
 * Checks that paragraphs use a required line spacing, and reports an error when too many
 * paragraphs differ. Validate converts the spacing multiple into units where 240 is single
 * spacing. GetLineSpacings resolves each paragraph's w:line from its own properties or from its
 * style, counts paragraphs with visible text per value and flags the paragraph nodes that differ.
 * Validate then applies the count and percentage limits read in the constructor. Unlike the font
 * checks, the counts here are of paragraphs, not characters.
 */
using System.Linq;
using System;
using System.Globalization;
using System.Collections.Generic;
using Campus.CheckRequirements.Common;
using System.Xml;
using System.Collections;
using System.Xml.XPath;

namespace Campus.CheckRequirements.MSWord
{
    public class TRequirementLineSpacing : TRequirementEmpty
    {
        int max_difference;
        /// <summary>
        /// Limits on differing paragraphs; a value of 0 or less turns off the matching check, and
        /// the percentage is parsed with the invariant culture.
        /// </summary>
        int max_count;
        double max_percent;

        struct SearchResult
        {
            /// <summary>
            /// Paragraph counts keyed by raw w:line value, sorted ascending.
            /// </summary>
            public SortedList<int, int> LineSpacings { get; set; }
            public List<Tuple<XmlNode, string>> InvalidNodes { get; set; }
        }

        public TRequirementLineSpacing()
        {
            max_difference = int.Parse(GetAttributeValue("LineSpacing_MaxDifference"));
            max_count = int.Parse(GetAttributeValue("LineSpacing_MaxCount"));
            max_percent = double.Parse(GetAttributeValue("LineSpacing_MaxPercent"), CultureInfo.InvariantCulture);
        }

        public override TRequirementResult Validate(IDocPart DocPart, Int32 Parameter, String ParameterValue)
        {
            TDecimalParameter fmneedSpacing = new TDecimalParameter(ParameterValue);
            // Multiplies by 20*12 = 240, so 1.5 gives 360 and 1.15 gives 276; Math.Round on a
            // decimal rounds halves to even.
            int need_spacing = (int)Math.Round(fmneedSpacing.Parameter * 20 * 12);
            SearchResult r = GetLineSpacings(DocPart, need_spacing);

            int CorrectSpacingCount = r.LineSpacings.Where(p => p.Key == need_spacing).Sum(p => p.Value);
            int IncorrectSpacingCount = r.LineSpacings.Where(p => p.Key != need_spacing).Sum(p => p.Value);
            // Keys are shown as multiples again by dividing by 240m, so 360 prints as 1.5, listed
            // in ascending key order.
            string[] spacings = (from p in r.LineSpacings where p.Key != need_spacing select "" + (p.Key / 240m) + "").ToArray();

            // Example with max_percent 10: 12 differing paragraphs among 100 give 1200 > 1000, an
            // error.
            bool errmax = (max_count > 0 && IncorrectSpacingCount > max_count) || max_percent > 0 && IncorrectSpacingCount * 100 > max_percent * (CorrectSpacingCount + IncorrectSpacingCount);
            string[] messages = !errmax ? null : new string[] {
                        string.Format("В тексте имеется {0} абзацев с {1} {2}, что превышает допустимый предел",
                                        IncorrectSpacingCount,
                                        spacings.Count() == 1 ? "межсточным интервалом" : "межсточными интервалами",
                                        string.Join(", ", spacings)) };
            return new TRequirementResult(errmax, ParameterValue, messages, errmax ? r.InvalidNodes.ToArray() : null);
        }

        SearchResult GetLineSpacings(IDocPart DocPart, int spacing)
        {
            SortedList<int, int> LineSpacings = new SortedList<int, int>();
            List<Tuple<XmlNode, string>> InvalidNodes = new List<Tuple<XmlNode, string>>();
            TRootDocPart root = DocPart.GetRoot() as TRootDocPart;
            var ns = TRootDocPart.CreateManager(root.Node.OwnerDocument);
            Dictionary<string, XmlNode> cache = new Dictionary<string, XmlNode>();
            // The // before w:p reaches paragraphs at any depth under a sub-section, so position()
            // > 1 skips the first w:p child of every parent, including nested ones. The leading //
            // searches the whole owner document.
            IEnumerable paragraphs = ((TDocPart)DocPart).Node.SelectNodes("//wx:sub-section//w:p[position() > 1 and not(ancestor::w:footnote)]", ns);
            foreach (XmlElement p in paragraphs)
            {
                int lineSpacing = 0;
                var lineSpacingNode = p.SelectSingleNode("w:pPr/w:spacing/@w:line", ns);
                // A direct w:line takes priority. If it is absent or not an integer, the style's
                // value is used; if that is missing too, the spacing stays 0 and is tallied under
                // 0.
                if (lineSpacingNode == null || !int.TryParse(lineSpacingNode.Value, out lineSpacing))
                {
                    var stylePath = p.SelectSingleNode("w:pPr/w:pStyle/@w:val", ns);
                    string styleName = stylePath != null ? stylePath.Value : null;
                    // Style lookups are cached by name, with "" for unstyled paragraphs, and null
                    // results are kept, so each style is resolved once.
                    if (!cache.ContainsKey(styleName ?? ""))
                    {
                        XmlNode st = StyleHelper.LineSpacing(root.Node, styleName, ns);
                        cache.Add(styleName ?? "", st);
                    }
                    XmlNode specLineSpacing = cache[styleName ?? ""];
                    if (specLineSpacing != null)
                        int.TryParse(specLineSpacing.Value, out lineSpacing);
                }

                int symbCount = 0;
                // The trimmed text of all the paragraph's runs is summed only to skip paragraphs
                // with no visible text; each remaining paragraph counts once.
                foreach (XmlNode t in p.SelectNodes("w:r/w:t", ns))
                {
                    symbCount += t.InnerText.Trim().Length;
                }
                if (symbCount != 0)
                {
                    int fLineSpacing = 0;
                    if (!LineSpacings.TryGetValue(lineSpacing, out fLineSpacing))
                        LineSpacings.Add(lineSpacing, 0);
                    LineSpacings[lineSpacing] = fLineSpacing + 1;
                    // Проверка
                    if (lineSpacing != spacing)
                    {
                        // The paragraph node itself is flagged, not its text runs.
                        InvalidNodes.Add(new Tuple<XmlNode, string>(p, string.Format("недопустимый межстрочный интервал абзаца: {0}",
                                                                    (lineSpacing / 240m))));
                    }
                }
            }
            return new SearchResult()
            {
                LineSpacings = LineSpacings,
                InvalidNodes = InvalidNodes,
            };
        }


        /// <summary>
        /// Counts paragraphs per spacing through TRootDocPart.TNode_p wrappers. Only paragraphs
        /// that set w:line directly are taken, with no position() &gt; 1 filter, and paragraphs
        /// with no text are included. Values are boxed, hence the int cast.
        /// </summary>
        SortedList GetLineSpacings(IDocPart DocPart)
        {
            TRootDocPart root = DocPart.GetRoot() as TRootDocPart;
            var ns = TRootDocPart.CreateManager(root.Node.OwnerDocument);
            SortedList LineSpacings = new SortedList();
            foreach (XmlElement p in root.Node.SelectNodes(
                            "//wx:sub-section/w:p[child::w:pPr/w:spacing/@w:line and not(ancestor::w:footnote)]", ns))
            {
                try
                {
                    var par = new TRootDocPart.TNode_p(p, ns);
                    if (par.pPr != null)
                    {
                        int spacing = par.pPr.spacing_line;
                        if (!LineSpacings.ContainsKey(spacing))
                            LineSpacings.Add(spacing, 0);
                        LineSpacings[spacing] = (int)LineSpacings[spacing] + 1;
                    }
                }
                catch
                {
                    throw;
                }
            }
            return LineSpacings;
        }

        /// <summary>
        /// Finds paragraphs whose direct w:line differs from spacing, a raw value in the same
        /// 240-per-line units; paragraphs without a direct w:line do not match. The leading //
        /// searches the whole owner document whatever node is passed, and each message gives the
        /// value divided by 240.
        /// </summary>
        List<Tuple<XmlNode, string>> FindWrongSpacing(XmlNode node, int spacing)
        {
            List<Tuple<XmlNode, string>> result = new List<Tuple<XmlNode, string>>();
            var ns = TRootDocPart.CreateManager(node.OwnerDocument);
            string q = string.Format("//wx:sub-section/w:p[child::w:pPr/w:spacing/@w:line != {0} and not(ancestor::w:footnote)]", spacing);
            foreach (XmlNode p in node.SelectNodes(q, ns))
            {
                decimal line = (decimal)int.Parse(p.SelectSingleNode("w:pPr/w:spacing/@w:line", ns).Value) / 240m;
                result.Add(new Tuple<XmlNode, string>(p, string.Format("недопустимый межстрочный интервал: {0}", line)));
            }
            return result;
        }
    }
}

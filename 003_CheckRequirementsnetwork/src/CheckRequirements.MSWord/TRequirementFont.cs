/*
 * Checks that the text of a Word XML document uses one required font, and reports an error when
 * too many characters are in other fonts. Validate turns the parameter into a font name. GetFonts
 * then walks the paragraphs and resolves each run's font from the run, its paragraph style or the
 * document default. It tallies trimmed character counts per font and collects the w:t nodes of
 * runs in other fonts. Validate compares the off-font total with the absolute and percentage
 * limits read in the constructor, and returns those nodes only when a limit is exceeded.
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
    public class TRequirementFont : TRequirementEmpty
    {
        /// <summary>
        /// Absolute limit on characters in other fonts; a value of 0 or less turns this check off
        /// in Validate.
        /// </summary>
        int max_count;
        /// <summary>
        /// Limit as a percentage of all counted characters; a value of 0 or less turns this check
        /// off.
        /// </summary>
        double max_percent;

        /// <summary>
        /// Per-font character counts, sorted by font name, plus each off-font w:t node paired with
        /// its message.
        /// </summary>
        struct SearchResult
        {
            public SortedList<string, int> Fonts { get; set; }
            public List<Tuple<XmlNode, string>> InvalidNodes { get; set; }
        }

        public TRequirementFont()
        {
            // Both limits come from attributes through GetAttributeValue; a non-numeric value
            // makes construction throw, and the percentage is parsed with the invariant culture,
            // so its decimal separator is '.'.
            max_count = int.Parse(GetAttributeValue("Font_MaxCount"));
            max_percent = double.Parse(GetAttributeValue("Font_MaxPercent"), CultureInfo.InvariantCulture);
        }


        public override TRequirementResult Validate(IDocPart DocPart, Int32 Parameter, String ParameterValue)
        {
            TFontParameter fontPar = new TFontParameter(ParameterValue);
            // The parsed parameter is an index into TFontParameter.Fonts, and that entry's string
            // form is the required font name that run fonts are compared with.
            string ValidFont = TFontParameter.Fonts[int.Parse(fontPar.Parameter)].ToString();
            SearchResult r = GetFonts(DocPart, ValidFont);

            // A SortedList keyed by name holds at most one matching entry, so CorrectFontCount is
            // that entry's count or 0.
            int CorrectFontCount = r.Fonts.Where(p => p.Key == ValidFont).Sum(p => p.Value);
            int IncorrectFontCount = r.Fonts.Where(p => p.Key != ValidFont).Sum(p => p.Value);
            string[] ifonts = (from p in r.Fonts where p.Key != ValidFont select string.Format("\"{0}\"", p.Key)).ToArray();

            // && binds tighter than ||, so either limit alone can trigger. Example with
            // max_percent 5: 60 off-font characters out of 1010 give 6000 > 5050, an error; 50 out
            // of 1010 give 5000, no error.
            bool errmax = (max_count > 0 && IncorrectFontCount > max_count) || max_percent > 0 && IncorrectFontCount * 100 > max_percent * (CorrectFontCount + IncorrectFontCount);
            string[] messages = !errmax ? null : new string[] {
                        string.Format("В тексте имеется {0} символов с {1} {2}, что превышает допустимый предел",
                                        IncorrectFontCount,
                                        ifonts.Count() == 1 ? "недопустимым шрифтом" : "недопустимыми шрифтами",
                                        string.Join(", ", ifonts)) };
            // The flagged nodes are passed only when a limit is exceeded; otherwise null is
            // passed.
            return new TRequirementResult(errmax, ValidFont, messages, errmax ? r.InvalidNodes.ToArray() : null);
        }

        SearchResult GetFonts(IDocPart DocPart, string fname)
        {
            SortedList<string, int> SpecFonts = new SortedList<string, int>();
            List<Tuple<XmlNode, string>> InvalidNodes = new List<Tuple<XmlNode, string>>();
            TRootDocPart root = DocPart.GetRoot() as TRootDocPart;
            var ns = TRootDocPart.CreateManager(root.Node.OwnerDocument);

            // The default font from w:defaultFonts/@w:h-ansi is the fallback for paragraphs whose
            // style gives none; its Value is read with no null check, so the document must contain
            // it.
            string defFontName = root.Node.SelectSingleNode("//w:defaultFonts/@w:h-ansi", ns).Value;
            Dictionary<string, XmlNode> cache = new Dictionary<string, XmlNode>();

            // The XPath begins with //, so it searches the whole owner document, not only
            // DocPart's node. position() > 1 skips the first w:p child of each sub-section, and
            // paragraphs inside footnotes are left out.
            IEnumerable paragraphs = ((TDocPart)DocPart).Node.SelectNodes("//wx:sub-section/w:p[position() > 1 and not(ancestor::w:footnote)]", ns);
            foreach (XmlElement p in paragraphs)
            {
                string fontName = defFontName;

                var styleId = p.SelectSingleNode("w:pPr/w:pStyle/@w:val", ns);

                XmlNode specFont = null;
                // Unstyled paragraphs share the key "" and call StyleHelper.Font with null. Null
                // results are cached as well, so each style is resolved once.
                string keyFont = styleId != null ? styleId.Value : "";
                if (!cache.ContainsKey(keyFont))
                {
                    cache.Add(keyFont, StyleHelper.Font(root.Node, styleId != null ? styleId.Value : null, ns));
                }
                specFont = cache[keyFont];

                if (specFont != null)
                {
                    fontName = specFont.Value;
                }

                foreach (XmlElement r in p.SelectNodes("w:r[child::w:t]", ns))
                {
                    // Only the run's first w:t is counted, and it is trimmed, so whitespace-only
                    // runs add nothing and are never flagged.
                    int symbCount = r.SelectSingleNode("w:t", ns).InnerText.Trim().Length;
                    if (symbCount != 0)
                    {
                        XmlNode rFont = r.SelectSingleNode("w:rPr/w:rFonts/@w:h-ansi", ns);
                        // A font set on the run itself overrides the paragraph's font.
                        string rFontName = rFont != null ? rFont.Value : fontName;
                        int FontSymb = 0;
                        // For a new font, TryGetValue leaves FontSymb at 0; the font is added with
                        // that value and then overwritten with the running total.
                        if (!SpecFonts.TryGetValue(rFontName, out FontSymb))
                            SpecFonts.Add(rFontName, FontSymb);
                        SpecFonts[rFontName] = FontSymb + symbCount;
                        // Проверка
                        if (rFontName != fname)
                        {
                            XmlNode text = r.SelectSingleNode("w:t", ns);
                            InvalidNodes.Add(new Tuple<XmlNode, string>(text, string.Format("недопустимый шрифт: {0}", rFontName)));
                        }
                    }
                }
            }
            return new SearchResult()
            {
                Fonts = SpecFonts,
                InvalidNodes = InvalidNodes,
            };
        }

        /// <summary>
        /// Counts characters per font through TRootDocPart.TNode_r wrappers. It takes every run
        /// outside footnotes, resolves the font with rPr.GetFont and adds run.t.Length untrimmed,
        /// so whitespace counts here. Values are boxed in the non-generic SortedList, hence the int
        /// cast.
        /// </summary>
        SortedList GetFonts(IDocPart DocPart)
        {
            SortedList SpecFonts = new SortedList();
            TRootDocPart root = DocPart.GetRoot() as TRootDocPart;
            var ns = TRootDocPart.CreateManager(root.Node.OwnerDocument);
            IEnumerable paragraphs = root.Node.SelectNodes("//wx:sub-section/w:p[position()>1]", ns);
            foreach (XmlElement p in paragraphs)
            {
                var subnodes = TRootDocPart.GetNodes(p, "w:r");
                foreach (XmlNode sn in subnodes)
                {
                    TRootDocPart.TNode_r run = new TRootDocPart.TNode_r(sn, ns);
                    if (!run.IsFootnote)
                    {
                        string fontName = run.rPr.GetFont(root);
                        if (!SpecFonts.ContainsKey(fontName))
                            SpecFonts.Add(fontName, 0);
                        SpecFonts[fontName] = (int)SpecFonts[fontName] + run.t.Length;
                    }
                }
            }
            return SpecFonts;
        }

        /// <summary>
        /// Finds w:t nodes of runs whose wx:font value differs from fname. Runs with no wx:font do
        /// not match, because a != test on an empty node-set is false in XPath. Each match yields
        /// every w:t of its run, with the font name in the message.
        /// </summary>
        List<Tuple<XmlNode, string>> FindWrongText(XmlNode node, string fname)
        {
            List<Tuple<XmlNode, string>> result = new List<Tuple<XmlNode, string>>();
            var ns = TRootDocPart.CreateManager(node.OwnerDocument);
            string q = string.Format(".//w:r[descendant::w:t and not(ancestor::w:footnote)]/w:rPr[wx:font/@wx:val != '{0}']", fname);
            foreach (XmlNode rPr in node.SelectNodes(q, ns))
            {
                string name = rPr.SelectSingleNode("wx:font/@wx:val", ns).Value;
                foreach (XmlNode t in rPr.SelectNodes("ancestor::w:r/w:t", ns))
                {
                    result.Add(new Tuple<XmlNode, string>(t, string.Format("недопустимый шрифт: {0}", name)));
                }
            }
            return result.ToList();
        }
    }
}

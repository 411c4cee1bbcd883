/*
 * Checks first-line indents of text paragraphs against a template value in centimetres.
 * SelectParagraphs finds every paragraph with text under a wx:sub-section outside footnotes, then
 * resolves its indent from its own properties or else from its style. Validate compares each known
 * indent with the target and fails when too many miss it, by count or by share. The limits come
 * from three settings read in the constructor.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// TRequirementParagraph.
    /// </summary>
    public class TRequirementParagraph : TRequirementEmpty
    {
        /// <summary>
        /// max_difference: integer;
        /// </summary>
        private int max_difference;
        /// <summary>
        /// max_count: integer;
        /// </summary>
        private int max_count;
        /// <summary>
        /// max_percent: double;
        /// </summary>
        private double max_percent;
        /// <summary>
        /// Create instance
        /// </summary>
        public TRequirementParagraph()
        {
            max_difference = int.Parse(GetAttributeValue("Paragraph_MaxDifference"));
            max_count = int.Parse(GetAttributeValue("Paragraph_MaxCount"));
            // Parsed with the invariant culture, so a setting such as "10.5" reads the same
            // everywhere; a value of 0 for max_count or max_percent turns that limit off.
            max_percent = double.Parse(GetAttributeValue("Paragraph_MaxPercent"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Validate: TRequirementResult, virtual;
        /// </summary>
        public override TRequirementResult Validate(
          IDocPart DocPart, int Parameter, string ParameterValue)
        {
            var DecimalParameter = new TDecimalParameter(ParameterValue);
            int right = 0, wrong = 0;
            var invalid = new List<Tuple<XmlNode, int>>();

            List<Tuple<XmlNode, int?>> paragraphs = SelectParagraphs(((TDocPart)DocPart).Node);
            // Paragraphs whose indent could not be resolved are left out of both counts.
            paragraphs.Where(p => p.Item2.HasValue).ToList().ForEach(n =>
            {
                // The target is in twips: 1.25 cm gives 708.75, so with max_difference 20, indents
                // from 688.75 to 728.75 are right.
                if (Math.Abs(DecimalParameter.Parameter * 567.0m - n.Item2.Value) <= max_difference)
                    right++;
                else
                {
                    wrong++;
                    invalid.Add(new Tuple<XmlNode, int>(n.Item1, n.Item2.Value));
                }
            });

            // Either limit can fail the check: with max_percent 10, 45 right and 6 wrong give 600
            // > 510, an error even when max_count allows 6.
            bool error = (max_count > 0 && wrong > max_count) || (max_percent > 0 && wrong * 100 > max_percent * (right + wrong));
            string[] messages = null;
            Tuple<XmlNode, string>[] invalidNodes = null;
            if (error)
            {
                Func<int, decimal> twips2l = t => Math.Round((decimal)t / (decimal)SM_TO_TWIPS, 2);
                // Distinct indents in centimetres, rounded to two places and sorted as numbers
                // before being turned into text.
                var values = invalid.Aggregate(new HashSet<decimal>(), (sum, n) =>
                {
                    decimal i = twips2l(n.Item2);
                    if (!sum.Contains(i)) sum.Add(i);
                    return sum;
                }).OrderBy(t => t).Select(i => i.ToString()).ToArray();
                string value = values.Length == 1 ? "отступа первой строки " + values[0] : "отступами первых строк " + string.Join(";", values);
                string message = "В тексте имеется " + wrong + " абзацев с " + value + " , что превышает допустимый предел";
                messages = new string[] { message };
                // Each wrong paragraph is marked with its own indent, not only with the distinct
                // values listed in the message.
                invalidNodes = invalid.Select(n => new Tuple<XmlNode, string>(
                    n.Item1,
                    "недопустимый отступ абзаца: " + twips2l(n.Item2))).ToArray();
            }
            return new TRequirementResult(error, ParameterValue, messages, invalidNodes);
        }
        /// <summary>
        /// SelectParagraphs(part: TXmlNode);
        /// </summary>
        private List<Tuple<XmlNode, int?>> SelectParagraphs(XmlNode part)
        {
            var list = new List<Tuple<XmlNode, int?>>();
            var nsmgr = TRootDocPart.CreateManager(part.OwnerDocument);
            Func<XmlNode, int?> nodeIndent = (n) =>
            {
                // Only w:first-line is read; int.Parse throws on a value that is not an integer.
                var fl = n.SelectSingleNode("w:pPr/w:ind/@w:first-line", nsmgr);
                return fl != null ? int.Parse(fl.Value) : (int?)null;
            };
            // The query begins with //, so it searches the whole document rather than only below
            // part.
            foreach (XmlElement p in part.SelectNodes("//wx:sub-section/w:p[descendant::w:t and not(ancestor::w:footnote)]", nsmgr))
            {
                int? indent = nodeIndent(p);
                if (indent == null)
                {
                    XmlNode style = p.SelectSingleNode("w:pPr/w:pStyle/@w:val", nsmgr);
                    // With no direct indent, the style's indent is used; a paragraph without a
                    // style passes null, and a missing or non-numeric style value leaves the
                    // indent null.
                    XmlNode sIndent = StyleHelper.ParagraphIndent(part.OwnerDocument, (style != null) ? style.Value : null, nsmgr);
                    int id;
                    if (sIndent != null && int.TryParse(sIndent.Value, out id))
                        indent = id;
                }
                list.Add(new Tuple<XmlNode, int?>(p, indent));
            }
            return list;
        }
    };
}

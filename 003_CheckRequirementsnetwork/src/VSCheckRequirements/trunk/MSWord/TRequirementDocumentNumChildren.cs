/*
 * Checks structural parts of a Word XML document. One check counts the children of a given kind
 * and flags any childless child that holds no text. One counts chapters after a FakeChecker test
 * on the part's node. One builds a hyperlink result from a counter. Each check reads
 * WordprocessingML nodes through a namespace manager from TRootDocPart.CreateManager, and the
 * counting checks hand their count and the range in ParameterValue to
 * CreateMinMaxRequirementResult.
 */
using System;
using System.Xml;

using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// TRequirementDocumentNumChildren;
    /// </summary>
    public class TRequirementDocumentNumChildren : TRequirementEmpty
    {
        public override TRequirementResult Validate(IDocPart DocPart, int Kind, int Parameter, string ParameterValue)
        {
            // Stays empty unless some leaf part has no text; such a part replaces it with a single
            // message, so several empty parts still give one message.
            var Messages = new string[] { };
            foreach (TDocPart DocPartSection in DocPart.GetChildren(Kind))
            {
                // Only leaf parts are tested for text; a part with children is counted but never
                // flagged.
                if (DocPartSection.GetChildren().Length == 0)
                {
                    XmlNamespaceManager ManagerWord = TRootDocPart.CreateManager(DocPartSection.Node.OwnerDocument);
                    int total = 0;
                    // The first paragraph is skipped by position()>1, so a part whose only text is
                    // that first paragraph still counts as empty; table cell text is added next,
                    // with all of its paragraphs included.
                    foreach (XmlElement ElementTR in DocPartSection.Node.SelectNodes(@"w:p[position()>1]/w:r/w:t", ManagerWord))
                        total += ElementTR.InnerText.Trim().Length;

                    foreach (XmlElement ElementTR in DocPartSection.Node.SelectNodes(@"w:tbl/w:tr/w:tc/w:p/w:r/w:t", ManagerWord))
                        total += ElementTR.InnerText.Trim().Length;
                    if (total == 0)
                        Messages = new string[] { "Нарушено требование шаблона к структурной части документа. Структурная часть документа не содержит данных." };
                }
            }
            // The count passed on covers all children of Kind, empty ones included.
            return CreateMinMaxRequirementResult(DocPart.GetChildren(Kind).Length, ParameterValue, Messages, "структурных частей документа данного вида");
        }
    };
    /// <summary>
    /// TRequirementNumChapters;
    /// </summary>
    public class TRequirementNumChapters : TRequirementDocumentNumChildren
    {
        public override TRequirementResult Validate(IDocPart DocPart, int Kind, int Parameter, string ParameterValue)
        {
            TRootDocPart RootDocPart = DocPart.GetRoot() as TRootDocPart;
            XmlNamespaceManager ManagerWord = TRootDocPart.CreateManager(RootDocPart.Node.OwnerDocument);

            FakeChecker fc = new FakeChecker(ManagerWord);
            // If this check fails, the chapter count is not compared at all: the result carries an
            // error flag and marks the part's own node.
            if (!fc.Check(((TDocPart)DocPart).Node))
            {
                return new TRequirementResult(true, ParameterValue, new string[] { "отсутствует значимый текст" }, new Tuple<XmlNode, string>[]{
                    new Tuple<XmlNode, string>(((TDocPart)DocPart).Node, "отсутствует значимый текст")});
            }
            return CreateMinMaxRequirementResult(DocPart.GetChildren().Length, ParameterValue, "глав в основной части документа");            
        }
    };

    /// <summary>
    /// TRequirementNumHLinks;
    /// </summary>
    public class TRequirementNumHLinks : TRequirementEmpty
    {
        public override TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
        {
            XmlNode Node = (DocPart as TDocPart).Node;
            XmlNamespaceManager Manager = TRootDocPart.CreateManager(Node.OwnerDocument);
            int cntErrorH = 0;
            return new TRequirementResult(cntErrorH > 0, cntErrorH.ToString(), new string[] { "Нарушено требование шаблона на отсутствие гиперссылок в тексте творческой работы." }, null);
        }
    };

}

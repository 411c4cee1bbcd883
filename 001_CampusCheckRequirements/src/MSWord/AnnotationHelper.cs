/*
 * Adds a Word 2003 XML review comment to the WordprocessingML tree that holds a given node,
 * working directly on that node's XmlDocument. Each Insert call builds a comment body, places it
 * in a new paragraph right after the paragraph it targets, and puts a pair of start and end
 * markers inside a run of that paragraph. The body and both markers share one id taken from a
 * per-instance counter. Because ids are unique only within one helper, a single instance should be
 * used for every comment added to the same document.
 */
using System;
using System.Xml;

namespace Campus.CheckRequirements
{
    /// <summary>Работа с аннотациями</summary>
	public class AnnotationHelper
	{
		/// <summary>
		/// Per-instance counter for comment ids, so the first comment is "m0" and the next is "m1";
		/// it is incremented even when Insert later returns early.
		/// </summary>
		private int NextNumber;
		
		/// <summary>Вставить комментарий</summary>
		public void Insert(XmlNode node, string message)
		{
			try
			{
				// The manager resolves the w: prefix used by every XPath query below.
				XmlNamespaceManager ns = Campus.CheckRequirements.MSWord.TRootDocPart.CreateManager(node.OwnerDocument);
				
				// One GUID string is used for all the rsid attributes of the new comment paragraph
				// and run.
				string rsidSaveDate = Guid.NewGuid().ToString();
				string id = string.Format("m{0}", this.NextNumber++);
				
				XmlNode paragraph = null;
				// For a w:t node, the target paragraph is a w:p ancestor. For any other node, it
				// is the first w:p at or below that node that has text.
				if (node.Name == "w:t")
				{
					paragraph = node.SelectSingleNode("ancestor::w:p", ns);
				}
				else
				{
					paragraph = node.SelectSingleNode("descendant-or-self::w:p[descendant::w:t]", ns);
				}

				// If no paragraph with text is found, nothing is inserted and no id beyond the
				// consumed one is used.
				if (paragraph == null)
				{
					return;
				}
				
                // Комментарий
				var aml = "http://schemas.microsoft.com/aml/2001/core"; // xmlns:aml
                var w = "http://schemas.microsoft.com/office/word/2003/wordml"; // xmlns:w
                var wsp = "http://schemas.microsoft.com/office/word/2003/wordml/sp2"; // xmlns:wsp

                // The annotation of type Word.Comment carries the comment text. Its aml:id must
                // match the Start and End markers created further down.
                var aml_annotation = node.OwnerDocument.CreateNode(XmlNodeType.Element, "aml", "annotation", aml);
				{
                    var aml_id = node.OwnerDocument.CreateAttribute("aml", "id", aml);
                    aml_id.Value = id;
                    var aml_type = node.OwnerDocument.CreateAttribute("w", "type", w);
                    aml_type.Value = "Word.Comment";
                    var aml_author = node.OwnerDocument.CreateAttribute("aml", "author", aml);
                    aml_author.Value = "Рецензент";
                    var aml_createdate = node.OwnerDocument.CreateAttribute("aml", "createdate", aml);
                    // The "s" format gives a sortable local timestamp such as 2020-01-31T14:05:00,
                    // without a time zone.
                    aml_createdate.Value = DateTime.Now.ToString("s");
                    aml_annotation.Attributes.Append(aml_id);
                    aml_annotation.Attributes.Append(aml_type);
                    aml_annotation.Attributes.Append(aml_author);
                    aml_annotation.Attributes.Append(aml_createdate);
				}
                // The content is a single paragraph with one run holding the message, with the run
                // language set to RU-RU.
                var aml_content = node.OwnerDocument.CreateElement("aml", "content", aml);
                {
                    var w_p = node.OwnerDocument.CreateElement("w", "p", w);
                    {
                        var wsp_rsidR = node.OwnerDocument.CreateAttribute("wsp", "rsidR", wsp);
                        wsp_rsidR.Value = rsidSaveDate;
                        var wsp_rsidRDefault = node.OwnerDocument.CreateAttribute("wsp", "rsidRDefault", wsp);
                        wsp_rsidRDefault.Value = rsidSaveDate;
                        var wsp_rsidP = node.OwnerDocument.CreateAttribute("wsp", "rsidP", wsp);
                        wsp_rsidP.Value = rsidSaveDate;
                        w_p.Attributes.Append(wsp_rsidR);
                        w_p.Attributes.Append(wsp_rsidRDefault);
                        w_p.Attributes.Append(wsp_rsidP);
                    }
                    var w_r = node.OwnerDocument.CreateElement("w", "r", w);
                    {
                        var wsp_rsidRPr = node.OwnerDocument.CreateAttribute("wsp", "rsidRPr", wsp);
                        wsp_rsidRPr.Value = rsidSaveDate;
                        w_r.Attributes.Append(wsp_rsidRPr);
                    }
                    var w_rPr = node.OwnerDocument.CreateElement("w", "rPr", w);
                    {
                        var w_lang = node.OwnerDocument.CreateElement("w", "lang", w);
                        {
                            var w_val = node.OwnerDocument.CreateAttribute("w", "val", w);
                            w_val.Value = "RU-RU";
                            w_lang.Attributes.Append(w_val);
                        }

                        w_rPr.AppendChild(w_lang);
                    }
                    var w_t = node.OwnerDocument.CreateElement("w", "t", w);
                    w_t.AppendChild(node.OwnerDocument.CreateTextNode(message));

                    w_r.AppendChild(w_rPr);
                    w_r.AppendChild(w_t);
                    
                    w_p.AppendChild(w_r);
                    
                    aml_content.AppendChild(w_p);
                }
                aml_annotation.AppendChild(aml_content);
				
                // The annotation cannot stand alone in the body, so it is wrapped in its own w:p
                // and inserted as the next sibling of the target paragraph.
                var commentaryParagraph = node.OwnerDocument.CreateElement("w", "p", w);
                commentaryParagraph.AppendChild(aml_annotation);
				
				paragraph.ParentNode.InsertAfter(commentaryParagraph, paragraph);
				
				// The Start and End markers use the same id as the body, which ties them to this
				// comment.
				var aml_annotation2 = node.OwnerDocument.CreateElement("aml", "annotation", aml);
                {
                    var aml_id = node.OwnerDocument.CreateAttribute("aml", "id", aml);
                    aml_id.Value = id;
                    var aml_type = node.OwnerDocument.CreateAttribute("w", "type", w);
                    aml_type.Value = "Word.Comment.Start";
                    aml_annotation2.Attributes.Append(aml_id);
                    aml_annotation2.Attributes.Append(aml_type);
                }
                var aml_annotation3 = node.OwnerDocument.CreateElement("aml", "annotation", aml);
                {
                    var aml_id = node.OwnerDocument.CreateAttribute("aml", "id", aml);
                    aml_id.Value = id;
                    var aml_type = node.OwnerDocument.CreateAttribute("w", "type", w);
                    aml_type.Value = "Word.Comment.End";
                    aml_annotation3.Attributes.Append(aml_id);
                    aml_annotation3.Attributes.Append(aml_type);
                }
				{
					XmlNode range = null;
					// For a w:t node, the markers go directly around that text element inside its
					// w:r. The w:t must therefore be a direct child of that run for InsertBefore
					// and InsertAfter to succeed.
					if (node.Name == "w:t")
					{
						range = node.SelectSingleNode("ancestor::w:r", ns);
						range.InsertBefore(aml_annotation2, node);
                        range.InsertAfter(aml_annotation3, node);
					}
					else
					{
					    XmlNode textNode = node.OwnerDocument.SelectSingleNode("//w:t", ns);
					    // Otherwise the markers are attached to the first text element of the
					    // first run with text in the paragraph. That run is guaranteed to exist by
					    // the earlier paragraph query.
					    XmlNode firstParagraphWithText = paragraph.SelectSingleNode(".//w:r[descendant::w:t]", ns);
					    XmlNode first_t = firstParagraphWithText.SelectSingleNode(".//w:t", ns);
					    // Both markers are inserted after the same w:t, with End placed first and
					    // then Start. The resulting order is w:t, Start, End.
					    first_t.ParentNode.InsertAfter(aml_annotation3, first_t);
					    first_t.ParentNode.InsertAfter(aml_annotation2, first_t);
					}
				}
			}
			catch(Exception)
			{
				throw;
			}
		}
    }
}

/*
 * Builds an anonymized copy of a stored creative work for review. The work's file bytes are read
 * from the dbProgressDoc database, Aspose.Words converts them to Word 2003 XML (WordML), and that
 * XML is edited: four document properties are blanked, and the section under a fixed Heading1
 * title is stripped of its paragraphs and of the table rows that name the student or contract. The
 * edited XML is loaded back into Aspose.Words and saved as a binary Word .doc, whose bytes are
 * returned. The license is applied through a static flag before any document is opened, and every
 * failure is rethrown wrapped in a TracedException.
 */
namespace Campus.Learning.Review {
	using System;
	using System.Text;
	using System.IO;
	using System.Xml;
	using System.Linq;
	using System.Xml.XPath;
	using System.Data;
	using Campus.BaseEngine.Utils;
	using Campus.BaseEngine.DataAccess;
	using Campus.BaseEngine.Interfaces;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
	public class CreativeWorkLoader {
		/// <summary>
		/// Static, so the license is applied once for all instances; it is set only after
		/// SetLicense returns without throwing.
		/// </summary>
		private static bool LicenseLoaded;
		private IController Controller;
		private Guid WorkId;

		/// <summary>
		/// Binds the w, wx and o prefixes used by the XPath queries in Load to the WordML namespace
		/// URIs, using the document's own name table; the remaining prefixes are registered as
		/// well.
		/// </summary>
		private XmlNamespaceManager GetNamespaceManager(XmlDocument doc) {
			var nav = doc.CreateNavigator();
			var nsmgr = new XmlNamespaceManager(nav.NameTable);
			nsmgr.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
			nsmgr.AddNamespace("v", "urn:schemas-microsoft-com:vml");
			nsmgr.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
			nsmgr.AddNamespace("sl", "http://schemas.microsoft.com/schemaLibrary/2003/core");
			nsmgr.AddNamespace("aml", "http://schemas.microsoft.com/aml/2001/core");
			nsmgr.AddNamespace("wx", "http://schemas.microsoft.com/office/word/2003/auxHint");
			nsmgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
			nsmgr.AddNamespace("dt", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
			nsmgr.AddNamespace("wsp", "http://schemas.microsoft.com/office/word/2003/wordml/sp2");
			nsmgr.AddNamespace("aml", "http://schemas.microsoft.com/aml/2001/core");
			return nsmgr;
		}

		/// <summary>
		/// If SetLicense throws, the flag stays false, so the next call tries again.
		/// </summary>
		private void CheckAsposeLicense() {
			lock (this) {
				if (!LicenseLoaded) {
					new Aspose.Words.License().SetLicense("Aspose.Words.lic");
					LicenseLoaded = true;
				}
			}
		}

		public CreativeWorkLoader(IController controller, Guid workId) {
			Controller = controller;
			WorkId = workId;
		}

		/// <summary>
		/// Returns the anonymized work as .doc bytes; a missing row and any later error both reach
		/// the caller as the outer TracedException, with the cause as its inner exception.
		/// </summary>
		public byte[] Load() {
			try {
				CheckAsposeLicense();
				var db = Controller.Services.GetService<IDbManager>()["dbProgressDoc"];
				var dt = db.ExecuteTable(string.Format("select * from CreativeWork where CreativeWorkID = '{0}'", WorkId));
				if (dt.Rows.Count == 0) {
					throw new TracedException(string.Format("отсутствует творческая работа с Id = {0}", WorkId));
				}

				// Only the first matching row is read; a DBNull file column fails this cast, and
				// that error is wrapped by the catch below.
				var foreingData = (byte[])dt.Rows[0]["WorkFile"];

				var doc = new Aspose.Words.Document(new MemoryStream(foreingData));
				var dummy = doc.PageCount.ToString();
				byte[] data;
				using (var stream = new MemoryStream()) {
					// WordML is plain XML, which is what lets the XmlDocument steps below edit the
					// content.
					doc.Save(stream, Aspose.Words.Saving.SaveOptions.CreateSaveOptions(Aspose.Words.SaveFormat.WordML));
					data = stream.ToArray();
				}

				var xmldoc = new XmlDocument();
				xmldoc.LoadXml(Encoding.UTF8.GetString(data));
				var nsmgr = GetNamespaceManager(xmldoc);

				// The properties are emptied rather than removed; any that are absent are skipped.
				string[] customPropToBlank = new string[] {
					"//o:DocumentProperties/o:Title", "//o:DocumentProperties/o:Author", "//o:DocumentProperties/o:LastAuthor", "//o:DocumentProperties/o:Company"
				};

				Array.ForEach(customPropToBlank, (tag) => {
					var element = (XmlElement)xmldoc.SelectSingleNode(tag, nsmgr);
					if (element != null) {
						element.InnerText = "";
					}
				});


				// If no Heading1 paragraph under a wx:sect has the section title as its trimmed,
				// lowercased text, header stays null and the walk below is skipped, so only the
				// properties are blanked.
				XmlNode header = null;
				foreach (XmlNode node in xmldoc.SelectNodes(@"//wx:sect/w:p[w:pPr/w:pStyle/@w:val='Heading1']", nsmgr)) {
					if (node.InnerText.ToLower().Trim() == "основные данные о работе") {
						header = node;
						break;
					}
				}

				// Nodes are only collected during the walk and removed after it, because the walk
				// advances through NextSibling.
				var nodeToDelete = new List<XmlNode>();

				// класс для описания правил исключения имен авторов
				var excluderules = new List<ExcludeAuthorRule>() {
					new ExcludeAuthorRule() { Texts = new [] { "Фамилия", "Фамилия студента", } },
					new ExcludeAuthorRule() { Texts = new [] { "Имя", "Имя студента", } },
					new ExcludeAuthorRule() { Texts = new [] { "Отчество", "Отчество студента", } },
					new ExcludeAuthorRule() { Texts = new [] { "№ контракта", "Номер контракта", } },
				};

				// Walks forward from the heading, queuing every non-table sibling (the heading
				// included), and stops when the next sibling is a Heading1 paragraph or there are
				// no more siblings.
				while (header != null) {
					// параграф или таблица?					
					if (header.Name.ToLower() != "w:tbl") { // это параграф
						nodeToDelete.Add(header);
					} else { // это таблица
						var tableNode = header;
						foreach (XmlNode node in tableNode.ChildNodes) {
							// Found persists across tables, so once all four rules have matched,
							// every later table is skipped at once.
							var excludeRule = excluderules.FirstOrDefault(x => !x.Found);
							if (excludeRule == null) { // все найдены, больше не нужно выполнять проверки
								break;
							}

							if (node.Name.ToLower() == "w:tr") { // строка
								var tblColNode = node.SelectSingleNode(".//w:tc", nsmgr); // первая колонка
								// Matching is a case-insensitive substring test on the first cell.
								// Example: a row whose first cell reads "Отчество студента:"
								// matches the third rule, so the row is queued and the rule is
								// closed; a second such row is kept.
								excludeRule = tblColNode == null ? null : excluderules.FirstOrDefault(r => !r.Found && r.Texts.Any(x => tblColNode.InnerText.ToLower().Contains(x.ToLower())));
								if (excludeRule != null) {
									nodeToDelete.Add(node);
									excludeRule.Found = true;
								}
							}
						}
					}

					// The test looks for a pPr on the sibling itself, so a table sibling never
					// ends the walk.
					if (header.NextSibling != null && header.NextSibling.SelectSingleNode("w:pPr[w:pStyle/@w:val='Heading1']", nsmgr) != null) {
						break;
					}
					header = header.NextSibling;
				}

				// The parent check skips a node that is already detached.
				nodeToDelete.ForEach((n) => { if (n.ParentNode != null) n.ParentNode.RemoveChild(n); });

				data = Encoding.UTF8.GetBytes(xmldoc.OuterXml);

				using (var stream = new MemoryStream(data)) {
					// The load format is set explicitly so the edited bytes are read as WordML.
					doc = new Aspose.Words.Document(stream, new Aspose.Words.LoadOptions() { LoadFormat = Aspose.Words.LoadFormat.WordML });
					dummy = doc.PageCount.ToString();
					using (var stream2 = new MemoryStream()) {
						doc.Save(stream2, Aspose.Words.Saving.SaveOptions.CreateSaveOptions(Aspose.Words.SaveFormat.Doc));
						data = stream2.ToArray();
					}
				}

				return data;
			} catch (Exception ex) {
				throw new TracedException("ошибка подготовки творческой работы для просмотра", ex);
			}
		}

		/// <summary>
		/// A group of alternative label texts; Found marks that a row matching one of them has been
		/// queued, and the rule is not tried again during the same Load call.
		/// </summary>
		public sealed class ExcludeAuthorRule {
			public string[] Texts { get; set; }
			public bool Found { get; set; }
		}
	}
}

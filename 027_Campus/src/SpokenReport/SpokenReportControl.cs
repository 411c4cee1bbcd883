/*
 * Web control that renders the review form on the client and stores the submitted reviews. On
 * pre-render it links the styles and scripts and emits a settings block with localized captions,
 * mark names, delict types and the session id for the client-side report. On postback it loads the
 * assigned works with their ratings and rejects the submission if any rating is incomplete.
 * Otherwise it replaces each rating slot with an XML review and finishes the player.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Web.Controls.LearningProduct;
using Campus.BaseEngine.DataAccess;

namespace Campus.Learning.SpokenReport
{
	public class SpokenReportControl : ccBaseLearningPlayerControl
	{
		public static readonly string WORKPARAM_KEY = "SpokenReportControl_WorkParam_";

		/// <summary>
		/// Appends the session id's default string form to the shared prefix, giving one key per
		/// session.
		/// </summary>
		public static string GetWorkParamKey(Guid sessionId)
		{
			return WORKPARAM_KEY + sessionId.ToString();
		}

		/// <summary>
		/// Name and textValue are always written, and mark only when set. XAttribute rejects a null
		/// value, so TextValue must be present; the validator ensures this in the only branch that
		/// uses this function.
		/// </summary>
		Func<RatingCriteria, List<XAttribute>> attributes = cr =>
		{
			var result = new List<XAttribute>();

			result.Add(new XAttribute("name", cr.Name));

			if (cr.Mark.HasValue)
			{
				result.Add(new XAttribute("mark", cr.Mark));
			}

			result.Add(new XAttribute("textValue", cr.TextValue));

			return result;
		};

		/// <summary>
		/// The database is looked up by name on every access rather than cached.
		/// </summary>
		private IDataBase ProgressRegister
		{
			get
			{
				return Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
			}
		}

		private IDataBase Reviwing
		{
			get
			{
				return Controller.Services.GetService<IDbManager>()["dbReviewing"];
			}
		}

		private string BuildSettings()
		{
			var result = new StringBuilder();

			result.Append("\n<script type=\"text/javascript\">");
			result.AppendFormat("\n\tSpokenReport.strings.title = \"{0}\";", Strings.StringsTitle);
			result.AppendFormat("\n\tSpokenReport.strings.discipCaption = \"{0}\";", Strings.StringsDiscipCaption);
			result.AppendFormat("\n\tSpokenReport.strings.themeCaption = \"{0}\";", Strings.StringsThemeCaption);
			result.AppendFormat("\n\tSpokenReport.strings.remarkCaption = \"{0}\";", Strings.StringsRemarkCaption);
			result.AppendFormat("\n\tSpokenReport.strings.remarkOne = \"{0}\";", Strings.StringsRemarkOne);
			result.AppendFormat("\n\tSpokenReport.strings.delictCaption = \"{0}\";", Strings.StringsDelictCaption);
			result.AppendFormat("\n\tSpokenReport.strings.delictDescription = \"{0}\";", Strings.StringsDiscipDescription);
			result.AppendFormat("\n\tSpokenReport.strings.markCaption = \"{0}\";", Strings.StringsMarkCaption);
			result.AppendFormat("\n\tSpokenReport.strings.submitCaption = \"{0}\";", Strings.StringsSubmitCaption);
			result.AppendFormat("\n\tSpokenReport.strings.missingData = \"{0}\";", Strings.StringsMissingData);

			result.AppendFormat("\n\tSpokenReport.columnNames.criteriaName = \"{0}\";", Strings.ColumnNamesCriteriaName);
			result.AppendFormat("\n\tSpokenReport.columnNames.markArgument = \"{0}\";", Strings.ColumnNamesMarkArgument);
			result.AppendFormat("\n\tSpokenReport.columnNames.score = \"{0}\";", Strings.ColumnNamesScore);
			result.AppendFormat("\n\tSpokenReport.columnNames.weight = \"{0}\";", Strings.ColumnNamesWeight);

			// Each row becomes a literal such as { key: 3, value: "…" }, and the literals are
			// joined into a JavaScript array.
			var arrayItem = " key: {0}, value: \"{1}\" ";

			var markNames = 
				ProgressRegister.ExecuteTable(SQL.GetMarkList).Select().
				Select(row => ("{" + string.Format(arrayItem, row["MarkKindID"], row["FName"]) + "}"));

			result.AppendFormat("\n\tSpokenReport.markNames = [{0}];", string.Join(", ", markNames.ToArray()));

			var delictList =
				ProgressRegister.ExecuteTable(SQL.GetDelictList).Select().Select(
				row => ("{" + string.Format(arrayItem, row["DelictTypeID"], row["DelictName"]) + "}"));

			result.AppendFormat("\n\tSpokenReport.delictList = [{0}];", string.Join(", ", delictList.ToArray()));

			result.AppendFormat("\n\tSpokenReport.sessionId = \"{0}\";", player.StudySession.StudySessionID);
			result.Append("\n</script>\n");

			return result.ToString();
		}

		byte[] BuildResult(WorkParam workParam)
		{
			// Zero entries are filtered out, so the single-zero "no delicts" rating yields an
			// empty delicts element.
			Func<object[]> delicts = () =>
			{
				var result = new List<object>();

				result.AddRange(workParam.WorkRating.Delicts.Where(d => d != 0).Select(d =>
					new XElement("delict", new XAttribute("id", d))).ToArray());

				return result.ToArray();
			};

			XDocument document = null;

			// Criteria are written only when no delicts were recorded; with delicts the review
			// carries just the mark and the delict ids.
			if (workParam.WorkRating.Delicts.Length == 1 && workParam.WorkRating.Delicts[0] == 0)
			{
				document = new XDocument(new XDeclaration("1.0", "utf-8", null),
					new object[]
                {
                    new XElement("review", 
						new XAttribute("mark", WorkParam.Evaluate(workParam)),
						new XElement("delicts", delicts()),
						workParam.WorkRating.Criteria.Select(cr => new XElement("criteria", attributes(cr)))
					)
                });
			}
			else
			{
				document = new XDocument(new XDeclaration("1.0", "utf-8", null),
					new object[]
                {
                    new XElement("review", 
						new XAttribute("mark", WorkParam.Evaluate(workParam)),
						new XElement("delicts", delicts())
					)
                });
			}

			using (var stream = new MemoryStream())
			{
				// OmitXmlDeclaration drops the XDeclaration above. CloseOutput false keeps the
				// stream open, so it can be read after the writer is disposed and flushed.
				using (var writer = XmlWriter.Create(stream,
					new XmlWriterSettings
					{
						Encoding = Encoding.UTF8,
						Indent = true,
						OmitXmlDeclaration = true,
						CloseOutput = false
					}))
				{
					document.WriteTo(writer);
				}

				return stream.ToArray();
			}
		}

		public SpokenReportControl(IController controller)
		{
			if (controller == null)
				throw new ArgumentNullException("controller");

			Controller = controller;
		}

		protected override void InnerCreateControls()
		{
			base.InnerCreateControls();
			// Adds the container element from the Control resource, which the Startup script
			// renders the report into.
			Controls.Add(new LiteralControl(Resources.Control));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			var stylesheet = new HtmlLink()
			{
				Href = "~/css/ui.dropdownchecklist.themeroller.css"
			};

			stylesheet.Attributes.Add("rel", "stylesheet");
			stylesheet.Attributes.Add("type", "text/css");

			// Page.Header is null unless the page's head runs at the server, so the control needs
			// such a page.
			Page.Header.Controls.Add(stylesheet);

			var switcherCss = new HtmlLink()
			{
				Href = "~/css/jquery.row-switcher.css"
			};

			switcherCss.Attributes.Add("rel", "stylesheet");
			switcherCss.Attributes.Add("type", "text/css");

			Page.Header.Controls.Add(switcherCss);

			var reportCss = new HtmlLink()
			{
				Href = "~/css/spoken-report.css"
			};

			reportCss.Attributes.Add("rel", "stylesheet");
			reportCss.Attributes.Add("type", "text/css");

			Page.Header.Controls.Add(reportCss);

			var cs = Page.ClientScript;

			// Each include is registered once per page type, so several controls on a page share
			// one copy.
			if (!cs.IsClientScriptIncludeRegistered(Page.GetType(), "mousewheel"))
			{
				cs.RegisterClientScriptInclude(Page.GetType(),
					"mousewheel", "scripts/jquery.mousewheel.js");
			}

			if (!cs.IsClientScriptIncludeRegistered(Page.GetType(), "dropdownchecklist"))
			{
				cs.RegisterClientScriptInclude(Page.GetType(),
					"dropdownchecklist", "scripts/ui.dropdownchecklist.js");
			}

			if (!cs.IsClientScriptIncludeRegistered(Page.GetType(), "row-switcher"))
			{
				cs.RegisterClientScriptInclude(Page.GetType(),
					"row-switcher", "scripts/jquery.row-switcher.js");
			}

			if (!cs.IsClientScriptIncludeRegistered(Page.GetType(), "spoken-report"))
			{
				cs.RegisterClientScriptInclude(Page.GetType(),
					"spoken-report", "scripts/spoken-report.js");
			}

			// Settings come after the spoken-report include and before startup, because they
			// assign onto SpokenReport and startup then constructs the report.
			if (!cs.IsClientScriptBlockRegistered(Page.GetType(), "settings"))
			{
				cs.RegisterClientScriptBlock(Page.GetType(), "settings", this.BuildSettings());
			}

			if (!cs.IsClientScriptBlockRegistered(Page.GetType(), "startup"))
			{
				cs.RegisterClientScriptBlock(Page.GetType(), "startup", Resources.Startup);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Only a postback is a submission; the first request just renders the form.
			if (Page.IsPostBack)
			{
				try
				{
					var loader = new SessionWorkLoader(Controller);
					// Load can also pick and persist works when none are assigned yet, or throw
					// NoWorkException.
					var param = loader.Load(player.StudySession);

					// One incomplete rating rejects the whole submission: an alert script is added
					// and nothing is stored or finished.
					if (param.Any(wp => !(new RatingValidator(wp.Criteria)).IsValid(wp.WorkRating)))
					{
						Controls.Add(new LiteralControl(string.Format(
							Resources.Incorrect, Strings.InvalidData)));

						return;
					}

					for (var i = 0; i < param.Length; i++)
					{
						// Overwrites the JSON rating slots with the XML reviews; param[i] goes to
						// slot 1 + i, in view-row order.
						player.StudySession.SetState(SessionWorkLoader.REVIEW_START_POSITION + i, BuildResult(param[i]));
					}
					
					player.Finish();
				}
				catch (NoWorkException)
				{
					// Written straight into the response rather than into the control tree.
					Page.Response.Write("Не найдены работы для оценивания. Попробуйте продолжить занятие позже.");
				}
			}
		}
	}
}

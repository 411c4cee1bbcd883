/*
 * Builds a study session's review form as one HTML literal from resource templates. Criteria rows
 * from the reviewing database, offence options from the progress register and a grid of mark
 * options are merged into one review tab, which is then copied into five slots. Up to five work
 * ids are read from session state and stored, sorted, in the web session. OnPreRender adds the
 * stylesheet and scripts to the page head, and on postback OnLoad hands processing to the player
 * as ReviewPlayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Globalization;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Web.Controls.LearningProduct;
using Campus.BaseEngine.DataAccess;

namespace Campus.Learning.Review
{
	public class ReviewControl : ccBaseLearningPlayerControl
	{
		public static readonly string WORKID_KEY = "CreativeWorkID";
		/// <summary>
		/// Work ids sit in consecutive study session state slots from 101 to 105.
		/// </summary>
		public static readonly int WORKID_START_POSITION = 101;
		public static readonly int RATING_START_POSITION = 1;
		public static readonly int RATING_SELF_START_POSITION = 61;
		public static readonly int MAX_WORK_COUNT = 5;

		/// <summary>
		/// Each study session gets its own web session entry, because the key is WORKID_KEY with
		/// the session id appended.
		/// </summary>
		public static string GetWorkIdKey(Guid studySessionId)
		{
			return string.Format("{0}{1}", WORKID_KEY, studySessionId);
		}

		public ReviewControl(IController controller)
		{
			if (controller == null) throw new ArgumentNullException("controller");
			Controller = controller;
		}

		protected override void InnerCreateControls()
		{
			base.InnerCreateControls();

			var dbRegister = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
			var dbReview = Controller.Services.GetService<IDbManager>()["dbReviewing"];
			var dbDoc = Controller.Services.GetService<IDbManager>()["dbProgressDoc"];
			var delictTypes = dbRegister.ExecuteTable("select * from cop_DelictType where DelictTypeID <> 21 AND DelictKindID = 1");
			var criterias = dbReview.ExecuteTable(SQL.GetCriteria);

			// Options are sorted by the numeric DelictTypeID, and each one is formatted through
			// the DelictOption template.
			var options = string.Join(Environment.NewLine, delictTypes.Select().OrderBy(row => (int)row["DelictTypeID"]).Select(row =>
				string.Format(Resources.DelictOption, row["DelictTypeID"], row["DelictName"])).ToArray());

			string sReview = Resources.Control;
			string tReview = Resources.ReviewTab;
			string komments = Resources.GoodAdviceRow;
			string oneCriteria = Resources.CriteriaRow;
			string markMarker = Resources.CriteriaMark;

			string criteriaMarkOptions = "";
			// Makes marks from 2 to 4.9 in steps of 0.1 plus a final 5, so 31 options in all. For
			// example, i=3 and j=5 gives 3.5. Invariant culture keeps the decimal point a dot.
			for (var i = 2; i < 5; i++)
			{
				for (var j = 0; j < 10; j++)
				{
					criteriaMarkOptions += string.Format("<option value=\"{0}\">{0}</option>", 
						((Decimal)i + (Decimal)j / 10).ToString(CultureInfo.InvariantCulture));
				}
				if (i == 4) criteriaMarkOptions += string.Format("<option value=\"{0}\">{0}</option>", 5);
			}

			string criterias_ = "";

			for (var i = 0; i < criterias.Rows.Count; i++)
			{
				var row = criterias.Rows[i];
				// Criteria are numbered from 1 in the order the query returns them.
				var criteriaNameWithNumber = string.Format("{0}. {1}", i + 1, row["Name"]);
				
				var codeName = row["CodeName"].ToString();
				
				string criteriaMark = markMarker.Replace("<%CRITERIA_MARK_OPTIONS%>", criteriaMarkOptions);
				// A criterion with a null Weight gets no mark dropdown and an empty weight.
				string oneCriteria_ = oneCriteria.Replace("<%CRITERIA_MARK%>", (row.IsNull("Weight")) ? "" : criteriaMark)
					.Replace("<%CRITERIA_WEIGHT%>", (row.IsNull("Weight")) ? "" : row["Weight"].ToString())
					.Replace("<%CRITERIA_CODE%>", codeName)
					.Replace("<%CRITERIA_NAME%>", criteriaNameWithNumber);
		
				criterias_ = criterias_ + oneCriteria_ + "\n"; // строка критерия (если несколько, то несколько строк)
			}
			// оценка 
			string rtMain = tReview.Replace("<%CRITERIA_ROWS%>", criterias_)
				.Replace("<%OPTIONS%>", options)
				.Replace("<%GOODADVICE_ROW%>", komments);

			var workIds = new List<Guid>();
			// Reading stops at the first empty slot, so any ids after a gap are ignored.
			for (var i = WORKID_START_POSITION; i < WORKID_START_POSITION + MAX_WORK_COUNT; i++)
			{
				var value = player.StudySession.GetState(i);
				if (value.Length == 0) break;
				workIds.Add(new Guid(value));
			}
		
			// Sorting by the string form matches the query below, which orders by CreativeWorkID
			// cast to varchar.
			workIds = workIds.OrderBy(x => x.ToString()).ToList();
			// The web session entry is only written when at least one id was found. Otherwise any
			// earlier value for this session stays in place.
			if (workIds.Count > 0)
			{
				HttpContext.Current.Session[GetWorkIdKey(player.StudySession.StudySessionID)] = workIds.ToArray();
			}
			var LessonSubKindID = this.player.StudySession.LessonSubKindID;
			
			var name = "Асессмент письменной творческой работы";

			// These subkind numbers only pick the caption. Any other value keeps the default
			// caption.
			if (LessonSubKindID == 137)
			{
				name = "Студенческая экспертная оценка реферата";
			}
            else if (LessonSubKindID == 150)
			{
				name = "Студенческая экспертная оценка реферат-рецензии";
			}

			else if (LessonSubKindID == 165)
			{
				name = "Студенческая экспертная оценка дневника по физической культуре";
			}

			sReview = sReview.Replace("<%REVIEW_CAPTION%>", name);

			// With no ids, the empty Guid literal keeps the IN list from being empty.
			var studentworkIds = (workIds.Count > 0) ? string.Join(",", workIds.Select(x => "'" + x.ToString() + "'").ToArray()) : ("'" + Guid.Empty.ToString() + "'");
			dbDoc.ExecuteTable(string.Format("select * from vwCreativeWorkParams where CreativeWorkID in ({0}) order by cast(CreativeWorkID as varchar(50)) ", studentworkIds));

			for (var i = 0; i < MAX_WORK_COUNT; i++)
			{				
				// Each pass fills one slot and then replaces every TAB_INDEX marker present. The
				// copy just inserted therefore gets index i before the next copy arrives: slot 1
				// gets 0 and slot 5 gets 4.
				sReview = sReview.Replace("<%REVIEW_" + (i + 1) + "%>", rtMain).Replace("<%TAB_INDEX%>", i.ToString());
			}

			// This runs after the tabs are inserted, so the markers inside every copy are filled
			// as well.
			sReview = sReview.Replace("<%SESSION_ID%>",
				player.StudySession.StudySessionID.ToString());
			
			Controls.Add(new LiteralControl(sReview));
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			var head = new HtmlLink();
			head.Href = "~/css/ui.dropdownchecklist.themeroller.css";
			head.Attributes.Add("rel", "stylesheet");
			head.Attributes.Add("type", "text/css");
			Page.Header.Controls.Add(head);

			Page.Header.Controls.Add(new LiteralControl(Resources.Marks));
			Page.Header.Controls.Add(new LiteralControl(Resources.Startup.Replace("<%SESSION_ID%>", 
				player.StudySession.StudySessionID.ToString())));

			var csm = Page.ClientScript;

			// The block is keyed by name, so it is added at most once per page even with several
			// controls.
			if (!csm.IsClientScriptBlockRegistered("reviewstyle"))
			{
				csm.RegisterClientScriptBlock(typeof(Page), "reviewstyle", Resources.Style);
			}

			if (!csm.IsClientScriptIncludeRegistered("dropdownchecklist"))
			{
				csm.RegisterClientScriptInclude("dropdownchecklist", "scripts/ui.dropdownchecklist.js");
			}

			if (!csm.IsClientScriptIncludeRegistered("validate"))
			{
				csm.RegisterClientScriptInclude("validate", "scripts/jquery.validate.js");

			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Submitted data is processed only on postback. The cast expects the player to be a
			// ReviewPlayer.
			if (Page.IsPostBack) (player as ReviewPlayer).ProcessData();
		}
	}
}

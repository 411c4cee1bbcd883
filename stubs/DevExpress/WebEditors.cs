// Stand-in for DevExpress ASP.NET editors (DevExpress.Web.ASPxEditors): ASPxLabel, ASPxDateEdit and ASPxCalendar, as
// 032's ModuleReport, ScheduleCreate and ScheduleBuild use them.
// - ASPxLabel is System.Web's Label.
// - ASPxDateEdit is a text input showing its date as dd.MM.yyyy; the posted text is read back before Page_Load (an
//   unreadable text keeps the previous date, as DevExpress does) and DateChanged is raised when the date changed;
//   AutoPostBack posts back on change.
// - ASPxCalendar renders a month through System.Web's Calendar (its own links move between months); clicking a day
//   toggles it in the selection on the client (only that day without EnableMultiSelect), and the selection travels
//   in a hidden field named after the control, so SelectedDates holds the user's days from Page_Load on and keeps
//   them across postbacks.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxLabel : Label
    {
    }

    public class ASPxDateEdit : WebControl, IPostBackDataHandler
    {
        private const string DateFormat = "dd.MM.yyyy";
        private static readonly string[] ReadFormats = { DateFormat, "d.M.yyyy", "d.M.yy", "yyyy-MM-dd" };

        public ASPxDateEdit() : base(HtmlTextWriterTag.Input)
        {
        }

        /// <summary>The date, or null when none is set.</summary>
        public object Value
        {
            get { return ViewState["Value"]; }
            set
            {
                if (value == null || value == DBNull.Value || (value is DateTime && (DateTime)value == DateTime.MinValue)) ViewState.Remove("Value");
                else ViewState["Value"] = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>The date; DateTime.MinValue when none is set.</summary>
        public DateTime Date
        {
            get { object value = Value; return value == null ? DateTime.MinValue : (DateTime)value; }
            set { Value = value; }
        }

        public bool AutoPostBack { get; set; }

        public event EventHandler DateChanged;

        protected virtual void OnDateChanged(EventArgs e)
        {
            if (DateChanged != null) DateChanged(this, e);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Value == null ? "" : Date.ToString(DateFormat, CultureInfo.InvariantCulture));
            if (AutoPostBack && Page != null) writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, ""));
            base.AddAttributesToRender(writer);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string text = (postCollection[postDataKey] ?? "").Trim();
            DateTime date;
            object value;
            if (text == "") value = null;
            else if (DateTime.TryParseExact(text, ReadFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) value = date;
            else return false;
            if (Equals(value, Value)) return false;
            Value = value;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnDateChanged(EventArgs.Empty);
        }
    }

    public class ASPxCalendar : CompositeControl, IPostBackDataHandler
    {
        private const string DateKey = "yyyy-MM-dd";
        private readonly System.Web.UI.WebControls.Calendar calendar = new System.Web.UI.WebControls.Calendar { ID = "C", SelectionMode = CalendarSelectionMode.None };

        public ASPxCalendar()
        {
            SelectedDates = new CalendarSelection();
            calendar.DayRender += RenderDay;
        }

        /// <summary>Clicking a day adds it to (or takes it from) the selection instead of replacing it.</summary>
        public bool EnableMultiSelect { get; set; }

        public CalendarSelection SelectedDates { get; private set; }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            Controls.Add(calendar);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (calendar.VisibleDate == DateTime.MinValue && SelectedDates.Count > 0) calendar.VisibleDate = SelectedDates.Min();
            if (Page != null)
                Page.ClientScript.RegisterClientScriptBlock(typeof(ASPxCalendar), "toggle",
                    "function dxCalendarToggle(cell, fieldId, multi) {\n" +
                    "  var field = document.getElementById(fieldId), date = cell.getAttribute('data-date');\n" +
                    "  var dates = field.value ? field.value.split(',') : [], kept = [], found = false;\n" +
                    "  for (var i = 0; i < dates.length; i++) { if (dates[i] == date) found = true; else if (multi) kept.push(dates[i]); }\n" +
                    "  if (!found) kept.push(date);\n" +
                    "  var cells = cell.parentNode.parentNode.getElementsByTagName('td');\n" +
                    "  for (var j = 0; j < cells.length; j++) {\n" +
                    "    var d = cells[j].getAttribute('data-date'), on = false;\n" +
                    "    if (!d) continue;\n" +
                    "    for (var k = 0; k < kept.length; k++) if (kept[k] == d) on = true;\n" +
                    "    cells[j].style.backgroundColor = on ? '" + SelectedBackColor + "' : '';\n" +
                    "  }\n" +
                    "  field.value = kept.join(',');\n" +
                    "}\n", true);
        }

        private const string SelectedBackColor = "#a8d5ff";

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, FieldId);
            writer.AddAttribute(HtmlTextWriterAttribute.Value,
                string.Join(",", SelectedDates.Select(d => d.ToString(DateKey, CultureInfo.InvariantCulture)).ToArray()));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            base.RenderContents(writer);
        }

        private string FieldId
        {
            get { return ClientID + "_S"; }
        }

        private void RenderDay(object sender, DayRenderEventArgs e)
        {
            e.Cell.Attributes["data-date"] = e.Day.Date.ToString(DateKey, CultureInfo.InvariantCulture);
            e.Cell.Attributes["onclick"] = "dxCalendarToggle(this,'" + HttpUtility.JavaScriptStringEncode(FieldId) + "',"
                + (EnableMultiSelect ? "true" : "false") + ")";
            e.Cell.Style["cursor"] = "pointer";
            if (SelectedDates.Contains(e.Day.Date)) e.Cell.Style["background-color"] = SelectedBackColor;
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            SelectedDates.Clear();
            foreach (string text in (postCollection[postDataKey] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DateTime date;
                if (DateTime.TryParseExact(text, DateKey, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) SelectedDates.Add(date);
            }
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }
    }

    /// <summary>The selected days of a calendar (dates without time, each once).</summary>
    public class CalendarSelection : Collection<DateTime>
    {
        protected override void InsertItem(int index, DateTime item)
        {
            if (!Contains(item.Date)) base.InsertItem(index, item.Date);
        }

        protected override void SetItem(int index, DateTime item)
        {
            base.SetItem(index, item.Date);
        }

        public new bool Contains(DateTime date)
        {
            return base.Contains(date.Date);
        }

        public new bool Remove(DateTime date)
        {
            return base.Remove(date.Date);
        }
    }
}

// Stand-in for DevExpress ASPxScheduler (DevExpress.Web.ASPxScheduler, .Internal) and the XtraScheduler types it
// shares (DevExpress.XtraScheduler), as 032's Schedule page uses them.
// - Appointments come from the data source control named by AppointmentDataSourceID, one per row, their fields read
//   through Storage.Appointments.Mappings; Appointment.GetRow gives the row back.
// - The view (ActiveViewType Day, WorkWeek, Week or Month around Start) renders through System.Web's Table: a cell
//   per day (QueryWorkTime gives its work time, shown as the day's tooltip) listing the appointments that fall on it
//   with their time and InitAppointmentDisplayText's text and description, coloured by label as DevExpress's
//   default labels are, followed by the items of the appointment menu (PreparePopupMenu; the stand-in has no
//   built-in items).
// - Clicking an appointment selects it on the client; the selection travels in a hidden field named after the
//   control, so SelectedAppointments holds it on every postback. The client object (ClientInstanceName) has
//   RaiseCallback(arg), which posts "COMMANDID|parameters" back: the server raises BeforeExecuteCallbackCommand
//   and runs the command it ends with (a menu item posts "MNUAPT|<item name>"); ClientSideEvents' AppointmentClick
//   and AppointmentDoubleClick run after the selection. BACK, FORWARD and GOTODAY move the view.
// Appointments are not edited here (no forms, dragging or resizing), so AllowAppointmentConflicts is never raised.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxMenu;
using MenuItem = DevExpress.Web.ASPxMenu.MenuItem;
using MenuItemCollection = DevExpress.Web.ASPxMenu.MenuItemCollection;
using DevExpress.Web.ASPxScheduler.Internal;
using DevExpress.XtraScheduler;

namespace DevExpress.XtraScheduler
{
    public interface ISchedulerStorageBase
    {
    }

    public class Appointment
    {
        private readonly ISchedulerStorageBase storage;
        private readonly object row;

        internal Appointment(ISchedulerStorageBase storage, object row)
        {
            this.storage = storage;
            this.row = row;
        }

        public object Id { get; internal set; }
        public DateTime Start { get; internal set; }
        public DateTime End { get; internal set; }
        public string Subject { get; internal set; }
        public string Description { get; internal set; }
        public string Location { get; internal set; }
        public int LabelId { get; internal set; }
        public int StatusId { get; internal set; }
        public bool AllDay { get; internal set; }

        /// <summary>The data source row the appointment was made from (null for another storage).</summary>
        public object GetRow(ISchedulerStorageBase storage)
        {
            return storage == this.storage ? row : null;
        }
    }

    public class AppointmentBaseCollection : Collection<Appointment>
    {
    }

    public class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
    }

    public class TimeOfDayInterval
    {
        public TimeOfDayInterval(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        public TimeSpan Start { get; private set; }
        public TimeSpan End { get; private set; }
    }

    public delegate void QueryWorkTimeEventHandler(object sender, QueryWorkTimeEventArgs e);

    public class QueryWorkTimeEventArgs : EventArgs
    {
        internal QueryWorkTimeEventArgs(TimeInterval interval, TimeOfDayInterval workTime)
        {
            Interval = interval;
            WorkTime = workTime;
        }

        public TimeInterval Interval { get; private set; }

        /// <summary>The day's work time (09:00-18:00 unless changed); null for none.</summary>
        public TimeOfDayInterval WorkTime { get; set; }
    }

    public delegate void AppointmentConflictEventHandler(object sender, AppointmentConflictEventArgs e);

    public class AppointmentConflictEventArgs : EventArgs
    {
        public Appointment Appointment { get; private set; }
        public AppointmentBaseCollection Conflicts { get; private set; }
    }

    public delegate void AppointmentDisplayTextEventHandler(object sender, AppointmentDisplayTextEventArgs e);

    public class AppointmentDisplayTextEventArgs : EventArgs
    {
        internal AppointmentDisplayTextEventArgs(Appointment appointment)
        {
            Appointment = appointment;
            Text = appointment.Subject;
            Description = appointment.Description;
        }

        public Appointment Appointment { get; private set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}

namespace DevExpress.Web.ASPxMenu
{
    public class MenuItem
    {
        public MenuItem(string text, string name)
        {
            Text = text;
            Name = name;
        }

        public string Text { get; set; }
        public string Name { get; set; }
    }

    public class MenuItemCollection : Collection<MenuItem>
    {
    }
}

namespace DevExpress.Web.ASPxScheduler
{
    public enum SchedulerViewType { Day, Week, Month, WorkWeek }

    public class ASPxScheduler : WebControl, INamingContainer, IPostBackDataHandler, IPostBackEventHandler
    {
        /// <summary>DevExpress's default appointment labels: None, Important, Business, Personal, Vacation, Must Attend,
        /// Travel Required, Needs Preparation, Birthday, Anniversary, Phone Call.</summary>
        private static readonly Color[] LabelColors =
        {
            Color.White, Color.FromArgb(255, 194, 190), Color.FromArgb(168, 213, 255), Color.FromArgb(193, 244, 156),
            Color.FromArgb(243, 228, 199), Color.FromArgb(244, 206, 147), Color.FromArgb(199, 244, 255),
            Color.FromArgb(207, 219, 152), Color.FromArgb(224, 207, 233), Color.FromArgb(141, 233, 223), Color.FromArgb(255, 247, 165)
        };

        private static readonly TimeOfDayInterval DefaultWorkTime = new TimeOfDayInterval(TimeSpan.FromHours(9), TimeSpan.FromHours(18));

        private List<Appointment> appointments;
        private string[] selectedIds = new string[0];

        public ASPxScheduler()
        {
            Storage = new ASPxSchedulerStorage();
            ClientSideEvents = new ASPxSchedulerClientSideEvents();
        }

        /// <summary>ID of the data source control (e.g. an ObjectDataSource) whose rows are the appointments.</summary>
        public string AppointmentDataSourceID { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxSchedulerStorage Storage { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxSchedulerClientSideEvents ClientSideEvents { get; }

        /// <summary>Name of the client object (the control's client ID when empty).</summary>
        public string ClientInstanceName { get; set; }

        /// <summary>The day the view shows (today unless set or moved).</summary>
        public DateTime Start
        {
            get { object start = ViewState["Start"]; return start == null ? DateTime.Today : (DateTime)start; }
            set { ViewState["Start"] = value.Date; }
        }

        public SchedulerViewType ActiveViewType
        {
            get { object type = ViewState["ActiveViewType"]; return type == null ? SchedulerViewType.Day : (SchedulerViewType)type; }
            set { ViewState["ActiveViewType"] = value; }
        }

        /// <summary>The appointments selected on the client, in the order selected.</summary>
        public AppointmentBaseCollection SelectedAppointments
        {
            get
            {
                AppointmentBaseCollection selected = new AppointmentBaseCollection();
                foreach (string id in selectedIds)
                {
                    Appointment appointment = Appointments.FirstOrDefault(a => Convert.ToString(a.Id, CultureInfo.InvariantCulture) == id);
                    if (appointment != null) selected.Add(appointment);
                }
                return selected;
            }
        }

        public event PreparePopupMenuEventHandler PreparePopupMenu;
        public event SchedulerCallbackCommandEventHandler BeforeExecuteCallbackCommand;
        public event QueryWorkTimeEventHandler QueryWorkTime;
        public event AppointmentConflictEventHandler AllowAppointmentConflicts;
        public event AppointmentDisplayTextEventHandler InitAppointmentDisplayText;

        /// <summary>Appointments made from the data source's rows (selected once a request).</summary>
        private List<Appointment> Appointments
        {
            get
            {
                if (appointments != null) return appointments;
                appointments = new List<Appointment>();
                if (string.IsNullOrEmpty(AppointmentDataSourceID)) return appointments;
                ASPxAppointmentMappingInfo map = Storage.Appointments.Mappings;
                foreach (object row in WebHelper.Select(this, AppointmentDataSourceID) ?? new object[0])
                {
                    Func<string, object> field = name => { object v = WebHelper.GetFieldValue(row, name); return v == DBNull.Value ? null : v; };
                    Appointment appointment = new Appointment(Storage, row)
                    {
                        Id = field(map.AppointmentId) ?? appointments.Count,
                        Start = Convert.ToDateTime(field(map.Start) ?? DateTime.MinValue, CultureInfo.InvariantCulture),
                        Subject = Convert.ToString(field(map.Subject), CultureInfo.CurrentCulture),
                        Description = Convert.ToString(field(map.Description), CultureInfo.CurrentCulture),
                        Location = Convert.ToString(field(map.Location), CultureInfo.CurrentCulture),
                        LabelId = Convert.ToInt32(field(map.Label) ?? 0, CultureInfo.InvariantCulture),
                        StatusId = Convert.ToInt32(field(map.Status) ?? 0, CultureInfo.InvariantCulture),
                        AllDay = Convert.ToBoolean(field(map.AllDay) ?? false, CultureInfo.InvariantCulture)
                    };
                    appointment.End = Convert.ToDateTime(field(map.End) ?? appointment.Start, CultureInfo.InvariantCulture);
                    appointments.Add(appointment);
                }
                return appointments;
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            selectedIds = (postCollection[postDataKey] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }

        /// <summary>A callback posted back: "COMMANDID|parameters".</summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string argument = eventArgument ?? "";
            int bar = argument.IndexOf('|');
            string commandId = bar < 0 ? argument : argument.Substring(0, bar);
            SchedulerCallbackCommandEventArgs e = new SchedulerCallbackCommandEventArgs(commandId, NavigationCommand.Create(this, commandId));
            if (BeforeExecuteCallbackCommand != null) BeforeExecuteCallbackCommand(this, e);
            if (e.Command != null) e.Command.Execute(bar < 0 ? "" : argument.Substring(bar + 1));
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // the control's own style (CssClass, Width…) is on the view's table
            if (ID != null) writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
        }

        /// <summary>First and last day (exclusive) of the view.</summary>
        internal void GetVisibleDays(out DateTime first, out DateTime end)
        {
            DateTime start = Start;
            DayOfWeek weekStart = ActiveViewType == SchedulerViewType.WorkWeek ? DayOfWeek.Monday : CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            Func<DateTime, DateTime> weekOf = d => d.AddDays(-(((int)d.DayOfWeek - (int)weekStart + 7) % 7));
            switch (ActiveViewType)
            {
                case SchedulerViewType.WorkWeek: first = weekOf(start); end = first.AddDays(5); break;
                case SchedulerViewType.Week: first = weekOf(start); end = first.AddDays(7); break;
                case SchedulerViewType.Month:
                    first = weekOf(new DateTime(start.Year, start.Month, 1));
                    DateTime monthEnd = new DateTime(start.Year, start.Month, 1).AddMonths(1);
                    end = weekOf(monthEnd.AddDays(-1)).AddDays(7);
                    break;
                default: first = start; end = start.AddDays(1); break;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Controls.Clear();
            DateTime first, end;
            GetVisibleDays(out first, out end);
            string client = string.IsNullOrEmpty(ClientInstanceName) ? ClientID : ClientInstanceName;

            ASPxSchedulerPopupMenu menu = new ASPxSchedulerPopupMenu();
            if (PreparePopupMenu != null) PreparePopupMenu(this, new PreparePopupMenuEventArgs(menu));

            Table navigation = new Table { CssClass = "dxscNavigation" };
            TableRow navigationRow = new TableRow();
            navigation.Rows.Add(navigationRow);
            TableCell buttons = new TableCell();
            buttons.Controls.Add(new HyperLink { Text = "&#9668;", NavigateUrl = "javascript:" + WebHelper.PostBack(this, "BACK") });
            buttons.Controls.Add(new LiteralControl(" "));
            buttons.Controls.Add(new HyperLink { Text = "Today", NavigateUrl = "javascript:" + WebHelper.PostBack(this, "GOTODAY") });
            buttons.Controls.Add(new LiteralControl(" "));
            buttons.Controls.Add(new HyperLink { Text = "&#9658;", NavigateUrl = "javascript:" + WebHelper.PostBack(this, "FORWARD") });
            navigationRow.Cells.Add(buttons);
            navigationRow.Cells.Add(new TableCell
            {
                Text = HttpUtility.HtmlEncode(end.AddDays(-1) == first ? first.ToString("D", CultureInfo.CurrentCulture)
                    : first.ToString("d", CultureInfo.CurrentCulture) + " - " + end.AddDays(-1).ToString("d", CultureInfo.CurrentCulture))
            });
            Controls.Add(navigation);

            Table view = new Table { CellSpacing = 0 };
            view.ApplyStyle(ControlStyle);
            view.CssClass = ("dxscView " + CssClass).Trim();
            Controls.Add(view);
            int columns = ActiveViewType == SchedulerViewType.Day ? 1 : ActiveViewType == SchedulerViewType.WorkWeek ? 5 : 7;
            TableRow week = null;
            for (DateTime day = first; day < end; day = day.AddDays(1))
            {
                if (week == null || week.Cells.Count == columns)
                {
                    week = new TableRow();
                    view.Rows.Add(week);
                }
                week.Cells.Add(DayCell(day, columns, client, menu));
            }

            if (Page != null)
            {
                WebHelper.PostBack(this, "");
                Page.ClientScript.RegisterClientScriptBlock(typeof(ASPxScheduler), "select",
                    "function dxscAppointmentEvent(el, name, eventName) {\n" +
                    "  var s = window[name], id = el.getAttribute('data-apt');\n" +
                    "  document.getElementById(s.fieldId).value = id;\n" +
                    "  var all = document.getElementById(s.viewId).getElementsByTagName('div');\n" +
                    "  for (var i = 0; i < all.length; i++) if (all[i].getAttribute('data-apt') != null) all[i].style.outline = all[i] == el ? '2px solid #000' : '';\n" +
                    "  if (s[eventName]) s[eventName](s, { appointmentId: id, htmlElement: el, handled: false });\n" +
                    "}\n", true);
                Page.ClientScript.RegisterStartupScript(typeof(ASPxScheduler), ClientID,
                    "window['" + HttpUtility.JavaScriptStringEncode(client) + "'] = {\n" +
                    "  fieldId: '" + HttpUtility.JavaScriptStringEncode(FieldId) + "', viewId: '" + HttpUtility.JavaScriptStringEncode(ClientID) + "',\n" +
                    "  RaiseCallback: function (arg) { __doPostBack('" + HttpUtility.JavaScriptStringEncode(UniqueID) + "', arg); },\n" +
                    "  GetSelectedAppointmentIds: function () { var v = document.getElementById(this.fieldId).value; return v ? v.split(',') : []; },\n" +
                    "  AppointmentClick: " + (string.IsNullOrEmpty(ClientSideEvents.AppointmentClick) ? "null" : ClientSideEvents.AppointmentClick) + ",\n" +
                    "  AppointmentDoubleClick: " + (string.IsNullOrEmpty(ClientSideEvents.AppointmentDoubleClick) ? "null" : ClientSideEvents.AppointmentDoubleClick) + "\n" +
                    "};\n", true);
            }
        }

        private string FieldId
        {
            get { return ClientID + "_Sel"; }
        }

        private TableCell DayCell(DateTime day, int columns, string client, ASPxSchedulerPopupMenu menu)
        {
            TableCell cell = new TableCell { VerticalAlign = VerticalAlign.Top };
            cell.Style["border"] = "1px solid #c0c0c0";
            cell.Style["width"] = (100 / columns).ToString(CultureInfo.InvariantCulture) + "%";
            Panel header = new Panel { CssClass = "dxscDayHeader" };
            header.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(day.ToString("ddd d MMMM", CultureInfo.CurrentCulture))));
            QueryWorkTimeEventArgs workTime = new QueryWorkTimeEventArgs(new TimeInterval(day, day.AddDays(1)), DefaultWorkTime);
            if (QueryWorkTime != null) QueryWorkTime(this, workTime);
            if (workTime.WorkTime != null)
                header.ToolTip = new DateTime(workTime.WorkTime.Start.Ticks).ToString("HH:mm", CultureInfo.InvariantCulture) + " - "
                    + new DateTime(workTime.WorkTime.End.Ticks % TimeSpan.TicksPerDay).ToString("HH:mm", CultureInfo.InvariantCulture);
            cell.Controls.Add(header);

            DateTime next = day.AddDays(1);
            foreach (Appointment appointment in Appointments
                .Where(a => a.Start < next && (a.End > day || (a.End == a.Start && a.Start >= day))).OrderBy(a => a.Start))
            {
                string id = Convert.ToString(appointment.Id, CultureInfo.InvariantCulture);
                AppointmentDisplayTextEventArgs text = new AppointmentDisplayTextEventArgs(appointment);
                if (InitAppointmentDisplayText != null) InitAppointmentDisplayText(this, text);
                Panel panel = new Panel { CssClass = "dxscApt dxscStatus" + appointment.StatusId.ToString(CultureInfo.InvariantCulture) };
                panel.Attributes["data-apt"] = id;
                panel.Attributes["onclick"] = "dxscAppointmentEvent(this,'" + HttpUtility.JavaScriptStringEncode(client) + "','AppointmentClick')";
                panel.Attributes["ondblclick"] = "dxscAppointmentEvent(this,'" + HttpUtility.JavaScriptStringEncode(client) + "','AppointmentDoubleClick')";
                panel.BackColor = LabelColors[appointment.LabelId >= 0 && appointment.LabelId < LabelColors.Length ? appointment.LabelId : 0];
                panel.Style["border"] = "1px solid #808080";
                panel.Style["margin"] = "2px";
                panel.Style["cursor"] = "pointer";
                if (selectedIds.Contains(id)) panel.Style["outline"] = "2px solid #000";
                string time = appointment.AllDay ? "" : appointment.Start.ToString("HH:mm", CultureInfo.InvariantCulture) + "-"
                    + appointment.End.ToString("HH:mm", CultureInfo.InvariantCulture) + " ";
                StringBuilder html = new StringBuilder(HttpUtility.HtmlEncode(time)).Append("<b>").Append(HttpUtility.HtmlEncode(text.Text)).Append("</b>");
                if (!string.IsNullOrEmpty(text.Description))
                    html.Append("<br/>").Append(HttpUtility.HtmlEncode(text.Description).Replace("\r\n", "<br/>").Replace("\n", "<br/>"));
                panel.Controls.Add(new LiteralControl(html.ToString()));
                foreach (MenuItem item in menu.Items)
                {
                    panel.Controls.Add(new LiteralControl(" "));
                    panel.Controls.Add(new HyperLink { Text = HttpUtility.HtmlEncode(item.Text), CssClass = "dxscMenuItem",
                        NavigateUrl = "javascript:" + WebHelper.PostBack(this, "MNUAPT|" + item.Name) });
                }
                cell.Controls.Add(panel);
            }
            return cell;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, FieldId);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Join(",", selectedIds));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            base.RenderContents(writer);
        }
    }

    public class ASPxSchedulerStorage : ISchedulerStorageBase
    {
        public ASPxSchedulerStorage()
        {
            Appointments = new ASPxAppointmentStorage();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxAppointmentStorage Appointments { get; }
    }

    public class ASPxAppointmentStorage
    {
        public ASPxAppointmentStorage()
        {
            Mappings = new ASPxAppointmentMappingInfo();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxAppointmentMappingInfo Mappings { get; }
    }

    /// <summary>Names of the data source's fields that hold each part of an appointment.</summary>
    public class ASPxAppointmentMappingInfo
    {
        public string AppointmentId { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Label { get; set; }
        public string Status { get; set; }
        public string AllDay { get; set; }
    }

    /// <summary>Client handlers, "function(s, e) {…}" with e.appointmentId.</summary>
    public class ASPxSchedulerClientSideEvents
    {
        public string AppointmentClick { get; set; }
        public string AppointmentDoubleClick { get; set; }
    }

    /// <summary>The appointment menu, shown as links after each appointment.</summary>
    public class ASPxSchedulerPopupMenu
    {
        internal ASPxSchedulerPopupMenu()
        {
            Items = new MenuItemCollection();
        }

        public MenuItemCollection Items { get; private set; }
    }

    public delegate void PreparePopupMenuEventHandler(object sender, PreparePopupMenuEventArgs e);

    public class PreparePopupMenuEventArgs : EventArgs
    {
        internal PreparePopupMenuEventArgs(ASPxSchedulerPopupMenu menu)
        {
            Menu = menu;
        }

        public ASPxSchedulerPopupMenu Menu { get; private set; }
    }

    public delegate void SchedulerCallbackCommandEventHandler(object sender, SchedulerCallbackCommandEventArgs e);

    public class SchedulerCallbackCommandEventArgs : EventArgs
    {
        internal SchedulerCallbackCommandEventArgs(string commandId, SchedulerCallbackCommand command)
        {
            CommandId = commandId;
            Command = command;
        }

        public string CommandId { get; private set; }

        /// <summary>The command that will run (null when the stand-in has none for the id).</summary>
        public SchedulerCallbackCommand Command { get; set; }
    }
}

namespace DevExpress.Web.ASPxScheduler.Internal
{
    using DevExpress.Web.ASPxScheduler;

    /// <summary>A command that a callback ("Id|parameters") runs on the server.</summary>
    public abstract class SchedulerCallbackCommand
    {
        protected SchedulerCallbackCommand(ASPxScheduler control)
        {
            Control = control;
        }

        public ASPxScheduler Control { get; private set; }

        public abstract string Id { get; }

        protected virtual void ParseParameters(string parameters)
        {
        }

        protected abstract void ExecuteCore();

        public void Execute(string parameters)
        {
            ParseParameters(parameters);
            ExecuteCore();
        }
    }

    /// <summary>BACK, FORWARD and GOTODAY: move the view by its length, or to today.</summary>
    internal class NavigationCommand : SchedulerCallbackCommand
    {
        private readonly string id;

        private NavigationCommand(ASPxScheduler control, string id) : base(control)
        {
            this.id = id;
        }

        internal static NavigationCommand Create(ASPxScheduler control, string id)
        {
            return id == "BACK" || id == "FORWARD" || id == "GOTODAY" ? new NavigationCommand(control, id) : null;
        }

        public override string Id
        {
            get { return id; }
        }

        protected override void ExecuteCore()
        {
            if (id == "GOTODAY")
            {
                Control.Start = DateTime.Today;
                return;
            }
            int sign = id == "BACK" ? -1 : 1;
            switch (Control.ActiveViewType)
            {
                case SchedulerViewType.Day: Control.Start = Control.Start.AddDays(sign); break;
                case SchedulerViewType.Month: Control.Start = Control.Start.AddMonths(sign); break;
                default: Control.Start = Control.Start.AddDays(7 * sign); break;
            }
        }
    }
}

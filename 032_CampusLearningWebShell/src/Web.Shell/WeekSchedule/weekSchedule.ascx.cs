/*
 * Week schedule editor. WorkInterval holds a day number, a start time and a length, and
 * Controls_ucWeekSchedule exchanges a list of them with client script through a hidden form field.
 * On postback the control reads the posted field back into Session["WorkIntervals"]. On every load
 * it registers the jQuery and weekSchedule.js includes once per page and writes the current
 * intervals into the hidden field. Times are converted to and from grid steps, where one step is
 * (End - Begin) divided by StepCount, so Begin, End and StepCount must match between encoding and
 * decoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class WorkInterval
{
    public int DayNumber;
    public TimeSpan Start;
    public TimeSpan Length;

    public WorkInterval()
    {

    }
    public WorkInterval(int dn, TimeSpan start, TimeSpan length)
    {
        DayNumber = dn;
        Start = start;
        Length = length;
    }
} 

public class Controls_ucWeekSchedule : System.Web.UI.UserControl
{
    /// <summary>
    /// Default client-side name: "ws_" followed by a random number below 1000000.
    /// </summary>
    private string clientObjectName = String.Format("ws_{0}", new System.Random().Next(1000000));
    /// <summary>
    /// The defaults cover 08:00 to 24:00 in 16 steps, which makes each step 60 minutes.
    /// </summary>
    private TimeSpan begin = new TimeSpan(8, 0, 0);
    private TimeSpan end = new TimeSpan(24, 0, 0);
    private int rectWidth = 80;
    private int rectHeight = 20;
    private int stepCount = 16;

    private string clientSideChanged;

    protected void Page_Load(object sender, EventArgs e)
    {
        // On postback the posted hidden field replaces whatever the session held; on a first load
        // an empty array is stored only if nothing is there yet. The session key is fixed, so
        // every instance of this control in one session shares one interval list.
        if (Page.IsPostBack) 
                Session["WorkIntervals"] = DecodeWIString(Page.Request.Form[string.Format("ws_{0}_state", ID)]);
        else
            if ( Session["WorkIntervals"] == null)
                Session["WorkIntervals"] = new WorkInterval[] {};

        ClientScriptManager cs = Page.ClientScript;
        // Each include is registered only if no control has already registered it under the same
        // key.
        if (!cs.IsClientScriptIncludeRegistered("jquery"))
        {
            cs.RegisterClientScriptInclude("jquery", "jquery/jquery.min.js");
        }
        if (!cs.IsClientScriptIncludeRegistered("jqueryui"))
        {
            cs.RegisterClientScriptInclude("jqueryui", "jquery/jquery-ui.js");
             }
        if ( !cs.IsClientScriptIncludeRegistered("ws") )
        {
            cs.RegisterClientScriptInclude("ws", "scripts/weekSchedule.js");
        }

        // The field name is built from the control ID, so ID "ws1" gives "ws_ws1_state", the same
        // name Page_Load reads back on the next postback.
        cs.RegisterHiddenField(string.Format("ws_{0}_state", ID), 
               EncodeWIString((IEnumerable<WorkInterval>)(Session["WorkIntervals"])));
    }
    public string ClientObjectName
    {
        get { return clientObjectName; }
        set { clientObjectName = value; }
    }
    public int RectWidth
    {
        get { return rectWidth; }
        set { rectWidth = value; }
    }
    public int RectHeight
    {
        get { return rectHeight; }
        set { rectHeight = value; }
    }

    public int StepCount
    {
        get { return stepCount; }
        set { stepCount = value; }
    }

    public TimeSpan Begin
    {
        get { return begin; }
        set
        {
            begin = value;
        }
    }

    public TimeSpan End
    {
        get { return end; }
        set { end = value; }
    }

    /// <summary>
    /// name of client function for being called than items added to or removed from schedule
    /// </summary>
    public String ClientSideChanged
    {
        get { return clientSideChanged; }
        set { clientSideChanged = value; }
    }

    public IEnumerable<WorkInterval> Intervals
    {
        set
        {
            Session["WorkIntervals"] = value;
        }
        get
        {
            return (IEnumerable<WorkInterval>)Session["WorkIntervals"]; 
        }
    }

    private string EncodeWIString(IEnumerable<WorkInterval> intervals)
    {
        // Step length in minutes; with the defaults it is 960 / 16 = 60.
        double step = (End - Begin).TotalMinutes / StepCount;
        StringBuilder sb = new StringBuilder();
        foreach (WorkInterval wi in intervals)
        {
            // Start and length are rounded to the nearest step by adding 0.5 before truncating; a
            // 09:30 start with 60-minute steps gives 90 / 60 + 0.5 = 2.0, which becomes 2.
            int start = (int)((wi.Start - Begin).TotalMinutes / step + 0.5);
            int length = (int)(wi.Length.TotalMinutes / step + 0.5);
            // Each interval becomes an object literal such as {dayNumber: 1, start: 2, length: 3},
            // and the literals are joined by commas inside square brackets.
            string record = string.Format("dayNumber: {0}, start: {1}, length: {2}", wi.DayNumber, start, length);
            if (sb.Length != 0)
                sb.Append(",");
            sb.Append("{").Append(record).Append("}");
        }
        return string.Format("[{0}]", sb);
    }

    /// <summary>
    /// The result is a lazy iterator, so the posted string is parsed again each time the stored
    /// sequence is enumerated.
    /// </summary>
    private IEnumerable<WorkInterval> DecodeWIString(string state)
    {
        double step = (End - Begin).TotalMinutes / StepCount;

        // Only records whose numbers have one or two digits match, and any other text in the
        // string is ignored; a null state makes Regex.Matches throw.
        foreach (Match match in Regex.Matches(state, @"dayNumber: [0-9]{1,2}, start: [0-9]{1,2}, length: [0-9]{1,2}"))
        {
            // With the labels removed, the record splits on commas into day, start and length;
            // Convert.ToInt32 accepts the leading spaces that remain.
            string[] rinfo = match.Value.Replace("dayNumber:", "").Replace("start:", "").Replace("length:", "").Split(',');
            // Steps are multiplied by the step length truncated to whole minutes, so 2 steps of 60
            // minutes after 08:00 give 10:00.
            TimeSpan wistart = Begin + new TimeSpan(0, (int)step * Convert.ToInt32(rinfo[1]), 0);
            TimeSpan wilenght = new TimeSpan(0, (int)step * Convert.ToInt32(rinfo[2]), 0);
            yield return new WorkInterval(Convert.ToInt32(rinfo[0]), wistart, wilenght);
        }
    }
}

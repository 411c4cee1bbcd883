<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="ScheduleCreate" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<%@ Register TagPrefix="uc" TagName="WeekSchedule" Src="~/WeekSchedule/weekSchedule.ascx" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <fieldset>
        <legend>Период занятий</legend>
        с <dxe:ASPxDateEdit ID="DateEditFrom" runat="server" ClientIDMode="Static" onchange="UpdateWorkHours()" />
        по <dxe:ASPxDateEdit ID="DateEditTo" runat="server" ClientIDMode="Static" onchange="UpdateWorkHours()" />
    </fieldset>
    <fieldset>
        <legend>График на неделю</legend>
        <uc:WeekSchedule ID="UcWeekSchedule" runat="server" ClientObjectName="weekSchedule" ClientSideChanged="UpdateWorkHours" />
    </fieldset>
    <fieldset>
        <legend>Количество часов</legend>
        Общее время занятий: <%= TotalWorkTime %> ч.<br />
        Рабочее время: <span id="workHours"></span> ч.
    </fieldset>
    <asp:Button ID="ButtonApply" runat="server" Text="Построить" OnClick="ButtonApply_Click" />
    <script type="text/javascript">
        // Рабочее время: часы занятий по графику недели за каждый день периода [с; по).
        function UpdateWorkHours() {
            function date(id) { var p = document.getElementById(id).value.split('.'); return new Date(p[2], p[1] - 1, p[0]); }
            var hours = 0;
            for (var d = date('DateEditFrom'), to = date('DateEditTo'); d < to; d.setDate(d.getDate() + 1))
                hours += weekSchedule.getHours((d.getDay() + 6) % 7);
            document.getElementById('workHours').innerHTML = isNaN(hours) ? '' : hours;
        }
        UpdateWorkHours();
    </script>
</asp:Content>

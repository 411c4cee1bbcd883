<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="ScheduleBuild" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <fieldset>
        <legend>Период занятий</legend>
        с <dxe:ASPxDateEdit ID="DateEditFrom" runat="server" AutoPostBack="true" OnDateChanged="DateEditFrom_DateChanged" />
        по <dxe:ASPxDateEdit ID="DateEditTo" runat="server" AutoPostBack="true" OnDateChanged="DateEditTo_DateChanged" />
    </fieldset>
    <fieldset>
        <legend>Дни занятий</legend>
        <dxe:ASPxCalendar ID="CalendarWT" runat="server" EnableMultiSelect="true" />
        <asp:Button ID="ButtonDatesChange" runat="server" Text="Применить" OnClick="ButtonDatesChange_Click" />
    </fieldset>
    <asp:GridView ID="gvWorkTime" runat="server" DataSourceID="WorkTimeDS" EnableViewState="false" AutoGenerateColumns="false" CssClass="DataTable">
        <Columns>
            <asp:BoundField DataField="Begin" HeaderText="Начало" DataFormatString="{0:dd.MM.yyyy HH:mm}" />
            <asp:BoundField DataField="End" HeaderText="Окончание" DataFormatString="{0:dd.MM.yyyy HH:mm}" />
        </Columns>
    </asp:GridView>
    <asp:ObjectDataSource ID="WorkTimeDS" runat="server" TypeName="TWorkTimeContainer" SelectMethod="GetWorkTimes"
        UpdateMethod="UpdateWorkTime" DataObjectTypeName="Campus.Learning.Scheduler.Common.Services.TWorkTime"
        OnObjectCreating="WorkTimeDS_ObjectCreating" />
    <asp:Button ID="ButtonBuild" runat="server" Text="Построить" OnClick="ButtonBuild_Click" />
</asp:Content>

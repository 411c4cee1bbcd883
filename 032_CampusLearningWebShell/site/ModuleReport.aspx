<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="ModuleReport" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web.ASPxGridView" TagPrefix="dxwgv" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dxwgv:ASPxGridView ID="GridViewReport" runat="server" DataSourceID="ReportDS" KeyFieldName="ModuleID" AutoGenerateColumns="false">
        <Columns>
            <dxwgv:GridViewDataTextColumn FieldName="Code" Caption="Код дисциплины" />
            <dxwgv:GridViewDataTextColumn FieldName="ModuleName" Caption="Название" />
            <dxwgv:GridViewDataTextColumn FieldName="TotalTime" Caption="Всего времени" />
            <dxwgv:GridViewDataTextColumn FieldName="PlanTime" Caption="Выполнено по плану" />
            <dxwgv:GridViewDataTextColumn FieldName="RealTime" Caption="Выполнено по факту" />
            <dxwgv:GridViewDataTextColumn FieldName="PlanPercent" Caption="Выполнено по плану (%)" />
            <dxwgv:GridViewDataTextColumn FieldName="RealPercent" Caption="Выполнено по факту (%)" />
        </Columns>
    </dxwgv:ASPxGridView>
    <p><dxe:ASPxLabel ID="lbStudyKoef" runat="server" /></p>
    <asp:ObjectDataSource ID="ReportDS" runat="server" TypeName="TReportContainer" SelectMethod="GetReportItems"
        OnObjectCreated="ReportDS_ObjectCreated" />
</asp:Content>

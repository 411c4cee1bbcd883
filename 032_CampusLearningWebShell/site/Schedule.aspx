<%@ Page Language="C#" MasterPageFile="~/BaseDesingPage.master" Inherits="Schedule" %>
<%@ Register Assembly="DevExpress" Namespace="DevExpress.Web.ASPxScheduler" TagPrefix="dxwschs" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <dxwschs:ASPxScheduler ID="SchedulerOne" runat="server" ClientInstanceName="SchedulerOne" ActiveViewType="Week"
        AppointmentDataSourceID="OneDS" OnPreparePopupMenu="Scheduler_PreparePopupMenu"
        OnBeforeExecuteCallbackCommand="Scheduler_BeforeExecuteCallbackCommand" OnQueryWorkTime="Scheduler_QueryWorkTime"
        OnAllowAppointmentConflicts="SchedulerOne_AllowAppointmentConflicts" OnPreRender="SchedulerOne_PreRender"
        OnInitAppointmentDisplayText="SchedulerOne_InitAppointmentDisplayText">
        <Storage>
            <Appointments>
                <Mappings AppointmentId="Id" Start="StartTime" End="EndTime" Subject="Subject" Description="Description"
                    Location="Location" Label="Label" Status="StatusID" AllDay="AllDay" />
            </Appointments>
        </Storage>
        <ClientSideEvents AppointmentDoubleClick="function(s, e) { s.RaiseCallback('MNUAPT|GoToLesson'); }" />
    </dxwschs:ASPxScheduler>
    <asp:LinkButton ID="LinkButtonProduct" runat="server" Text="Перейти к занятию" OnClick="LinkButtonProduct_Click" />
    <asp:ObjectDataSource ID="OneDS" runat="server" TypeName="TScheduleContainer" SelectMethod="GetSchedules"
        UpdateMethod="UpdateSchedule" DataObjectTypeName="Campus.Learning.Scheduler.Common.Services.TSchedule"
        OnObjectCreating="OneDS_ObjectCreating" />
</asp:Content>

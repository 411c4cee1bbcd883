<%@ Control Language="C#" Inherits="Controls_ucWeekSchedule" %>
<div id="<%= ClientObjectName %>" class="weekSchedule"></div>
<script type="text/javascript">
    var <%= ClientObjectName %> = new WeekSchedule('<%= ClientObjectName %>', 'ws_<%= ID %>_state', <%= RectWidth %>, <%= RectHeight %>, <%= StepCount %>,
        <%= (int)Begin.TotalMinutes %>, <%= (int)End.TotalMinutes %>, <%= string.IsNullOrEmpty(ClientSideChanged) ? "null" : ClientSideChanged %>);
</script>

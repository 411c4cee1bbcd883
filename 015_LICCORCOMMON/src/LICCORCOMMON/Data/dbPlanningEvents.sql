-- Схема базы событий плана обучения dbPlanningEvents (на сервере - MS SQL Server) для замены System.Data.SqlClient
-- (stubs/SqlServer): файл dbPlanningEvents.mdb - файл SQLite; создание: sqlite3 dbPlanningEvents.mdb < dbPlanningEvents.sql
-- Процедуры - сохраненные запросы MSysQueries (Name, Parameters, SQL), как их выполняет замена.
-- Типы: int -> Int32, nvarchar(n) -> String, datetime -> DateTime.

-- Уведомления, которые рассылает сервер событий: NotificationKind - вид, StudyContractID - договор учащегося
create table Notification (
    NotificationID integer not null primary key autoincrement,
    NotificationKind nvarchar(100) not null,
    StudyContractID int not null,
    CreateDate datetime not null default (datetime('now', 'localtime'))
);

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- События (уведомления) плана обучения учащегося: вид события, договор, занятие, текст.
create table PlanningEvent (
    PlanningEventID integer not null primary key,
    EventKind nvarchar(50) not null,
    StudyContractID nvarchar(20) not null,
    PersonalLessonID int not null,
    Text nvarchar(4000) null,
    CreateDate datetime not null
);

-- 029 ExamWorkPlayer.GeneratePlanningEvent (экзамен не сдан): "exec pr_GenerateExamNotPassedEvent @StudyContractID,
-- @PersonalLessonID, @Themes" - сохраняет событие "экзамен не сдан" с темами (<li>тема</li>), которые надо повторить.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_GenerateExamNotPassedEvent', '@StudyContractID, @PersonalLessonID, @Themes',
'insert into PlanningEvent (EventKind, StudyContractID, PersonalLessonID, Text, CreateDate)
values (''ExamNotPassed'', @StudyContractID, @PersonalLessonID, @Themes, datetime(''now'', ''localtime''))');

-- Уведомления о том, что оценка творческой работы договора по занятию и продукту ждет подтверждения проверкой на
-- антиплагиат; Closed - уведомление снято.
create table CreativeWorkMarkNotification (
    CreativeWorkMarkNotificationID integer not null primary key autoincrement,
    StudyContractID nvarchar(20) not null,
    LessonID int not null,
    TPID int not null,
    Closed bit not null default 0
);

-- 032 LearningProductPresenter.StartSession (плеер с IAntiplagiantConfirmation: 029 CreativeWorkPlayer, 028
-- ReferatRecensePlayer): "exec pr_CreativeWorkMark_Check_Notification @StudyContractID, @LessonID, @TPID" - 1, пока
-- есть открытое уведомление (сессия переходит из состояния 2 в 5), иначе 0 (из 5 обратно в 2).
insert into MSysQueries (Name, Parameters, SQL) values ('pr_CreativeWorkMark_Check_Notification', '@StudyContractID, @LessonID, @TPID',
'select case when exists (select 1 from CreativeWorkMarkNotification where StudyContractID = @StudyContractID
    and LessonID = @LessonID and TPID = @TPID and Closed = 0) then 1 else 0 end');

-- 023 ReviewPlayer.ProcessData: "exec pr_ExpertsDelictEvaluation_Notification <StudyContractID>" - рецензия учащегося
-- не прошла проверку эталонами и образцами нарушений: уведомление экспертам о договоре
insert into MSysQueries (Name, Parameters, SQL) values ('pr_ExpertsDelictEvaluation_Notification', '@StudyContractID',
'insert into Notification (NotificationKind, StudyContractID) values (''ExpertsDelictEvaluation'', @StudyContractID)');

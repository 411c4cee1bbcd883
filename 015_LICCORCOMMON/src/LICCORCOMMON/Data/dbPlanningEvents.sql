-- Схема базы событий и уведомлений dbPlanningEvents серверной редакции (MS SQL Server) для замены System.Data.SqlClient:
-- файл dbPlanningEvents.mdb - файл SQLite (DataBaseSection "dbPlanningEvents"); создание:
-- sqlite3 dbPlanningEvents.mdb < dbPlanningEvents.sql. Таблицы и сохраненные запросы - те, что называет код.

create table if not exists MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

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

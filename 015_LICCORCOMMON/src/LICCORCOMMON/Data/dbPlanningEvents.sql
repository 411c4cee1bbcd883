-- Схема базы планируемых событий dbPlanningEvents (на сервере - MS SQL Server) для замены System.Data.SqlClient
-- (stubs/SqlServer): файл dbPlanningEvents.mdb - файл SQLite, его называет Data Source строки подключения;
-- создание: sqlite3 dbPlanningEvents.mdb < dbPlanningEvents.sql
-- Таблицы и сохраненные запросы - те, что вызывает 023 (ReviewPlayer.ProcessData). Процедуры - строки MSysQueries
-- (EXEC имя аргументы: аргументы по порядку получают параметры из Parameters; SQL - тело на диалекте SQLite).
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

-- 023 ReviewPlayer.ProcessData: "exec pr_ExpertsDelictEvaluation_Notification <StudyContractID>" - рецензия учащегося
-- не прошла проверку эталонами и образцами нарушений: уведомление экспертам о договоре
insert into MSysQueries (Name, Parameters, SQL) values ('pr_ExpertsDelictEvaluation_Notification', '@StudyContractID',
'insert into Notification (NotificationKind, StudyContractID) values (''ExpertsDelictEvaluation'', @StudyContractID)');

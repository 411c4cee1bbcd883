-- Схема базы событий плана обучения dbPlanningEvents (на сервере - MS SQL Server) для замены System.Data.SqlClient
-- (stubs/SqlServer): файл dbPlanningEvents.mdb - файл SQLite; создание: sqlite3 dbPlanningEvents.mdb < dbPlanningEvents.sql
-- Процедуры - сохраненные запросы MSysQueries (Name, Parameters, SQL), как их выполняет замена.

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

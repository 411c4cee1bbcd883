-- Схема базы практик dbPractic серверной редакции (MS SQL Server) для замены System.Data.SqlClient (stubs/SqlServer):
-- файл dbPractic.mdb - файл SQLite, его называет Data Source строки подключения DataBaseSection "dbPractic";
-- создание: sqlite3 dbPractic.mdb < dbPractic.sql. Рядом с ним - ContingentC.mdb (ContingentC.sql): запросы называют
-- ContingentC..Event. Таблицы и колонки - те, что читают и пишут 022 StartPracticPlayer и StartPracticHandler (и копия
-- в 021 MultipleProductPlayer). Типы: int -> Int32, bit -> Boolean, guid -> Guid, nvarchar/ntext -> String.

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- Настройки базы: basePracticTaskPath - папка заданий практики (GenerateTaskImage требует ее задания).
create table dbInfo (
    [Key] nvarchar(50) not null primary key,
    [Value] nvarchar(255) null
);

-- Практика договора по дисциплине (ModDiscipID) на занятии LessonID: событие договора о направлении на практику
-- (EventGUID, ContingentC..Event), сезон практики (параметр отчета "направление на практику"), текст задания
-- (TaskHtml, формирует GenerateTaskImage по продукту занятия) и признак, что он сформирован.
create table ContractPractice (
    ContractPracticeID int not null primary key,
    StudyContractID int not null,
    ModDiscipID int not null,
    LessonID int not null,
    PracticeSeasonID int null,
    EventGUID guid not null,
    TaskHtml ntext null,
    IsTaskGenerated bit not null default 0
);

-- 022 StartPracticPlayer.GetContractPracticeID: "exec dbo.pr_GetContractPracticeID @StudyContractID, @ModDiscipID,
-- @LessonID" - одна строка практики: ContractPracticeID (int), IsTaskGenerated (bit), PracticeSeasonID (int).
insert into MSysQueries (Name, Parameters, SQL) values ('pr_GetContractPracticeID', '@StudyContractID, @ModDiscipID, @LessonID',
'select ContractPracticeID, IsTaskGenerated, PracticeSeasonID from ContractPractice
where StudyContractID = @StudyContractID and ModDiscipID = @ModDiscipID and LessonID = @LessonID');

-- Схема базы контингента ContingentC (на сервере - MS SQL Server) для замены System.Data.SqlClient (stubs/SqlServer):
-- файл ContingentC.mdb - файл SQLite; создание: sqlite3 ContingentC.mdb < ContingentC.sql
-- Процедуры - сохраненные запросы MSysQueries (Name, Parameters, SQL), как их выполняет замена.

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- Признак учащегося (тип пользователя) по договору: от него зависит сервер CDN материалов (CDNSection, UserTypeID).
create table StdAttribute (
    StudyContractID int not null primary key,
    StdAttributeID int not null
);

-- 029 THTMLUrlParser.GetContentPath, TFlashVideoController.GetNodeData: "exec pr_GetStdAttribute <StudyContractID>" -
-- признак учащегося (нет строки - нет признака).
insert into MSysQueries (Name, Parameters, SQL) values ('pr_GetStdAttribute', '@StudyContractID',
'select StdAttributeID from StdAttribute where StudyContractID = @StudyContractID');

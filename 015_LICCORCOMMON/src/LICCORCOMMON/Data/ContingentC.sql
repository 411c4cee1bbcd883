-- Схема базы контингента ContingentC (на сервере - MS SQL Server) для замены System.Data.SqlClient (stubs/SqlServer):
-- файл ContingentC.mdb - файл SQLite (его же присоединяют запросы dbPractic, называющие ContingentC..Event);
-- создание: sqlite3 ContingentC.mdb < ContingentC.sql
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

-- События договоров: 022 StartPracticPlayer.AllowPractic - практика разрешена, когда по событию практики договора
-- (EventTypeID 119) издан приказ (OrderID).
create table Event (
    EventGUID guid not null primary key,
    EventTypeID int not null,
    OrderID int null
);

-- Пользователи: 022 StartPracticHandler - адрес почты пользователя (UserID - имя пользователя forms-аутентификации).
create table [User] (
    UserID nvarchar(50) not null primary key,
    Email nvarchar(255) null
);

-- Учащийся пользователя: 015 TStudyContractLoader.GetContractBySSO - договор пользователя (вход по SSO, 022 StartPracticHandler).
create table Identification (
    UserID nvarchar(50) not null primary key,
    StudentID nvarchar(20) not null
);

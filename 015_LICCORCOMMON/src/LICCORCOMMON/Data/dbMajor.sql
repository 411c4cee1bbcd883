-- Схема базы dbMajor серверной редакции (MS SQL Server; здесь - файл SQLite dbMajor.mdb замены SqlClient/Jet) рядом с
-- dbProgressRegister.mdb: код называет ее только в SQL, отправленном в dbProgressRegister ("exec dbMajor.dbo.имя").
-- Создание: sqlite3 dbMajor.mdb < dbMajor.sql. Типы: int -> Int32, bit -> Boolean.

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- Доступ к занятиям учебного плана, открытый методистом (021: занятие "выбор типа занятия" пускает к выбранному
-- типу только при открытом доступе, иначе - "Требуется доступ методиста").
create table PersonalLessonAccess (
    PersonalLessonID int not null primary key,
    HasAccess bit not null
);

-- 021 MultipleProductPlayer.CheckHasAccess: "exec dbMajor.dbo.pr_CheckLessonHasAccess @PersonalLessonID" - HasAccess
-- (bit) занятия; нет строки - доступа нет.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_CheckLessonHasAccess', '@PersonalLessonID',
'select HasAccess from PersonalLessonAccess where PersonalLessonID = @PersonalLessonID');

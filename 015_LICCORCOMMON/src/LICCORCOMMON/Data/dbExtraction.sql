-- Схема базы выписки учебных планов dbExtraction (на сервере - MS SQL Server) для замены System.Data.SqlClient
-- (stubs/SqlServer): файл dbExtraction.mdb - файл SQLite рядом с dbProgressDoc.mdb, замена присоединяет его, когда
-- запрос называет dbExtraction; создание: sqlite3 dbExtraction.mdb < dbExtraction.sql
-- Таблицы и колонки - те, что читает 001 (qExtraInfo: занятие, его вид и модуль). Типы: int -> Int32 (Mono.Data.Sqlite).
-- LessonSubkindID и ModuleID ссылаются на dbDictionary (edu_LessonSubkind, edu_Module).

-- Модули распределения учебного плана
create table DistribModule (
    DistribModuleID int not null primary key,
    ModuleID int not null
);

-- Занятия
create table Lesson (
    LessonID int not null primary key,
    LessonSubkindID int not null,
    DistribModuleID int not null references DistribModule (DistribModuleID)
);

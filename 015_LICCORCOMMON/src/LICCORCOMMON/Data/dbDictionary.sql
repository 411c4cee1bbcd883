-- Схема словарной базы dbDictionary (на сервере - MS SQL Server) для замены System.Data.SqlClient (stubs/SqlServer):
-- файл dbDictionary.mdb - файл SQLite рядом с dbProgressDoc.mdb, замена присоединяет его, когда запрос называет
-- dbDictionary; создание: sqlite3 dbDictionary.mdb < dbDictionary.sql
-- Таблицы и колонки - те, что читают 001 (qExtraInfo: дисциплина, вид занятия, филиал) и 002 (FullService.Create: виды
-- творческих работ ctg_TPKind). Типы: int -> Int32, nvarchar(n) -> String (Mono.Data.Sqlite).

-- Виды занятий
create table edu_LessonSubkind (
    LessonSubkindID int not null primary key,
    FName nvarchar(100) not null
);

-- Виды творческих работ (TPKind) и их виды занятий
create table ctg_TPKind (
    TPKindID int not null primary key,
    Name nvarchar(255) not null,
    LessonSubkindID int not null references edu_LessonSubkind (LessonSubkindID)
);

-- Дисциплины, их версии и модули
create table edu_ModDiscip (
    ModDiscipID int not null primary key,
    Name nvarchar(255) not null
);

create table edu_ModDiscipVersion (
    ModDiscipVersionID int not null primary key,
    ModDiscipID int not null references edu_ModDiscip (ModDiscipID)
);

create table edu_Module (
    ModuleID int not null primary key,
    ModDiscipVersionID int not null references edu_ModDiscipVersion (ModDiscipVersionID)
);

-- Филиалы
create table ec_Filial (
    FilialID int not null primary key,
    Name nvarchar(255) not null
);

-- Темы творческих работ (029 CreativeWorkPlayer.GetTheme: "select * from fa_TermTopic where TermTopicID=..." - Name;
-- pr_GetDiplomExtendedTheme; 028 pr_SaveNewTermTopicFromReferat_v добавляет тему реферат-рецензии)
create table fa_TermTopic (
    TermTopicID integer not null primary key,
    Name nvarchar(500) not null
);

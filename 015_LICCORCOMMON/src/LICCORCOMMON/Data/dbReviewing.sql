-- Схема базы рецензирования dbReviewing (на сервере - MS SQL Server) для замены System.Data.SqlClient (stubs/SqlServer):
-- файл dbReviewing.mdb - файл SQLite, его называет Data Source строки подключения; создание: sqlite3 dbReviewing.mdb < dbReviewing.sql
-- Таблицы и колонки - те, что читают и пишут 023 (ReviewControl, ReviewHandler, ReviewPlayer), 027 (SessionWorkLoader) и 028;
-- сохраненный запрос dbProgressRegister spGetWorksForReview выбирает работы из vwWorkParams.
-- Типы: int -> Int32, nvarchar(n) -> String, bit -> Boolean, uniqueidentifier -> Guid, decimal -> Decimal.

-- Работы на рецензирование. 023 ReviewHandler ("find") добавляет сюда эталоны (IsEtalonValid) и образцы нарушений
-- (IsEtalonDelict) - файлы папок GlobalSettings EtalonWorkPath/DelictWorkPath (Url - путь файла, MarkID - Guid.Empty)
-- и читает их WorkID, Url (также ReviewPlayer.ProcessData). Работы учащихся для оценивания (027): MarkID - оценка
-- (сессия) автора, StudyContractID - его договор, DiscipName - дисциплина, Theme - тема, EvaluationID - схема оценивания
-- (lst_EvaluationCriteria, lst_EvaluationMarkKindMap), Url - файл работы.
create table Work (
    WorkID uniqueidentifier not null primary key,
    Url nvarchar(1024) not null,
    MarkID uniqueidentifier not null,
    IsEtalonDelict bit not null default 0,
    IsEtalonValid bit not null default 0,
    StudyContractID int null,
    DiscipName nvarchar(255) null,
    Theme nvarchar(500) null,
    EvaluationID int null
);
create index IX_Work_Url on Work (Url, MarkID);

-- Параметры работ учащихся для оценивания (027 SessionWorkLoader: WorkID, DiscipName, Theme, Url, EvaluationID;
-- dbProgressRegister spGetWorksForReview: StudyContractID, DiscipName)
create view vwWorkParams as
select WorkID, Url, StudyContractID, DiscipName, Theme, EvaluationID
from Work
where IsEtalonDelict = 0 and IsEtalonValid = 0;

-- Критерии рецензии (023 ReviewControl, SQL.GetCriteria; 028 ccSummaryControl.BuildSelfReviewHtml, rsStrings.GetCriteria -
-- строка самооценки на критерий: Name, CodeName - поле рецензии, Weight - вес оценки, null - критерий без оценки; порядок - SortOrder)
create table Criteria (
    CriteriaID int not null primary key,
    Name nvarchar(255) not null,
    CodeName nvarchar(50) not null,
    Weight decimal(5, 2) null,
    SortOrder int not null
);

-- Шкала оценок схемы оценивания (027 SessionWorkLoader): оценка MarkKindID (dbProgressRegister lst_MarkKind) от
-- MinValue баллов из 100 до MinValue следующей
create table lst_EvaluationMarkKindMap (
    EvaluationID int not null,
    MarkKindID int not null,
    MinValue int not null,
    primary key (EvaluationID, MarkKindID)
);

-- Критерии схемы оценивания (027 SessionWorkLoader, SQL.GetWorkCriteria: Name, Caption, Weight - вес оценки, null -
-- критерий без оценки; порядок - SortOrder)
create table lst_EvaluationCriteria (
    EvaluationID int not null,
    Name nvarchar(50) not null,
    Caption nvarchar(255) not null,
    Weight decimal(5, 2) null,
    SortOrder int not null,
    primary key (EvaluationID, Name)
);

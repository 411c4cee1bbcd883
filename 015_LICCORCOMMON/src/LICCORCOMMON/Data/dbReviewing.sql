-- Схема базы рецензирования dbReviewing (на сервере - MS SQL Server) для замены System.Data.SqlClient (stubs/SqlServer):
-- файл dbReviewing.mdb - файл SQLite; создание: sqlite3 dbReviewing.mdb < dbReviewing.sql
-- Типы: int -> Int32, nvarchar(n) -> String, decimal -> Decimal (Mono.Data.Sqlite).

-- Критерии оценки работы: 028 ccSummaryControl.BuildSelfReviewHtml (rsStrings.GetCriteria:
-- "select Name, CodeName, Weight from Criteria (nolock) order by SortOrder"): строка самооценки на критерий, оценка - если есть вес.
create table Criteria (
    CriteriaID int not null primary key,
    Name nvarchar(255) not null,
    CodeName nvarchar(50) not null,
    Weight decimal null,
    SortOrder int not null
);

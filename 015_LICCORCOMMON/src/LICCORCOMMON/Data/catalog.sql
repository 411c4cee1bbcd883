-- Схема каталога учебных продуктов LIC: catalog.sga в папке продуктов (<TPID>.zip), база dbCatalog.
-- Файл .sga - файл SQLite, открываемый заменой System.Data.OleDb (stubs/Jet); создание: sqlite3 catalog.sga < catalog.sql
-- Типы: int -> Int32, nvarchar(n) -> String (Mono.Data.Sqlite).
-- Код LIC читает из каталога только номер диска продукта и номер текущего диска (015 TProductChecker);
-- FileInfo и FileType - таблицы NorlavexProgressRegister.xsd.

create table FileType (
    FileTypeID int not null primary key
);

-- Файл продукта TPID на диске DiskNumb
create table FileInfo (
    FileInfoID int not null primary key,
    TPID int not null,
    FileTypeID int not null references FileType (FileTypeID),
    DiskNumb int null
);
create index IX_FileInfo_TPID on FileInfo (TPID);

create table dbInfo (
    [Key] nvarchar(50) not null primary key,
    [Value] nvarchar(255) null
);
-- Номер вставленного диска: TProductChecker сравнивает его с FileInfo.DiskNumb продукта ("Требуется вставить диск N")
insert into dbInfo ([Key], [Value]) values ('CurDisk', '1');
-- Версия базы: страница BelroNoVersion (032 BelroNoVersionPresenter.GetdbVersion)
insert into dbInfo ([Key], [Value]) values ('Version', '3.0.0.1');

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

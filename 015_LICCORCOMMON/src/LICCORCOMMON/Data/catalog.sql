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

-- Конвертер каталога (012, 013): дисциплина продукта и темы дисциплины (TDiscipThemeCoordinator, IDiscipThemeCoordinator)
create table Discip (
    DiscipID int not null primary key,
    Code nvarchar(50) not null,
    Name nvarchar(255) not null
);

create table DiscipTheme (
    DiscipThemeID int not null primary key,
    DiscipID int not null references Discip (DiscipID),
    Name nvarchar(255) not null
);

-- Продукты каталога, которые готовит конвертер (колонки TrainingProduct профиля и дисциплина продукта)
create table TrainingProduct (
    TPID int not null primary key,
    TPCode nvarchar(50) not null,
    TPKindID int not null,
    TPName nvarchar(255) null,
    TPNameNII nvarchar(255) null,
    TPProducerCode nvarchar(50) null,
    LoadDate datetime null,
    DiscipID int null references Discip (DiscipID)
);

-- Вопросы вебинара (узел вебинара 012 TWebinarLoader через WebinarQuestionRepository, NorlavexWebinar)
create table webinarQuestion (
    Number smallint not null,
    Url nvarchar(255) not null,
    TPID int not null,
    primary key (TPID, Number)
);

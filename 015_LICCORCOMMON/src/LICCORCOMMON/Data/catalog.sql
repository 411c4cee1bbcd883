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

-- Авторы продуктов серверного каталога dbCatalog (в серверной редакции - база MS SQL рядом с dbProgressRegister):
-- ФИО автора - LastName + ' ' + FirstName + ' ' + MiddleName (028 ccSummaryControl, rsStrings.GetAutorsInfo;
-- ReferatRecensePlayer.GetLinkInfo через dbProgressRegister: dbCatalog.dbo.AuthorTPMap, dbCatalog.dbo.Author)
create table Author (
    AuthorID int not null primary key,
    LastName nvarchar(100) not null,
    FirstName nvarchar(100) not null,
    MiddleName nvarchar(100) not null
);

create table AuthorTPMap (
    AuthorID int not null references Author (AuthorID),
    TPID int not null,
    primary key (AuthorID, TPID)
);

-- Интернет-ресурсы продукта (028 ccSummaryControl.BuildResourcesLinks: ссылки UrlLink с описанием Description,
-- действующие - IsNotValid = 0; ReferatRecensePlayer.GetLinkInfo: материал реферат-рецензии и ссылка ресурса по ResourceID)
create table Resource (
    ResourceID int not null primary key,
    TPID int not null,
    UrlLink nvarchar(1000) not null,
    Description nvarchar(1000) not null,
    IsNotValid bit not null default 0
);
create index IX_Resource_TPID on Resource (TPID);

-- Ресурсы продуктов ТКДБ (вид 145): ReferatRecensePlayer.GetLinkInfo выбирает из них материал (ResourceID, UrlLink,
-- Description), SummaryHttpModule отдает файл UrlLink продукта штудирования модуля (путь к файлу на сервере)
create table Resource_TKDB (
    ResourceID int not null primary key,
    TPID int not null,
    UrlLink nvarchar(1000) not null,
    Description nvarchar(1000) not null,
    IsNotValid bit not null default 0
);
create index IX_Resource_TKDB_TPID on Resource_TKDB (TPID);

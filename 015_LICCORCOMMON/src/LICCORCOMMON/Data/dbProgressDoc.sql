-- Схема базы нормоконтроля творческих работ dbProgressDoc (на сервере - MS SQL Server) для замены System.Data.SqlClient
-- (stubs/SqlServer): файл dbProgressDoc.mdb - файл SQLite, его называет Data Source строки подключения;
-- создание: sqlite3 dbProgressDoc.mdb < dbProgressDoc.sql
-- Рядом с ним - dbDictionary.mdb и dbExtraction.mdb (dbDictionary.sql, dbExtraction.sql): замена присоединяет их,
-- когда запрос их называет (dbDictionary..edu_Module).
-- Таблицы и колонки - те, что читают 001 (CheckRequirementsController: версия БД, шаблоны, FillDataSet, qExtraInfo),
-- 002 (FullService.Create) и 029 (CreativeWorkPlayer: lst_OriginalityPercent). Строк шаблонов работ нет.
-- Типы: int -> Int32, nvarchar(n) -> String, bit -> Boolean, datetime -> DateTime, varbinary -> Byte[], decimal -> Decimal.

-- Версии ПО, допускаемые базой (CheckRequirementsController.GetDBVersion: Value содержит версию сборки 001)
create table dbInfo (
    [Key] nvarchar(50) not null primary key,
    [Value] nvarchar(255) not null
);
insert into dbInfo ([Key], [Value]) values ('CheckRequirements', '1.0.0.9');

-- Виды данных значений требований (DataTypeKind в 002 Common/Parameters; -1 string добавляет FullService.FillSpecialInfo)
create table lst_DataType (
    DataTypeID int not null primary key,
    DataTypeName nvarchar(50) not null
);
insert into lst_DataType (DataTypeID, DataTypeName) values (1, 'integer');
insert into lst_DataType (DataTypeID, DataTypeName) values (2, 'decimal');
insert into lst_DataType (DataTypeID, DataTypeName) values (3, 'font');
insert into lst_DataType (DataTypeID, DataTypeName) values (4, 'minmax');

-- Шрифты (TFontParameter)
create table lst_Font (
    FontID int not null primary key,
    FontName nvarchar(100) not null
);

-- Виды параметров требований (проверки - таблица валидаторов CheckRequirementsController). OnceInParent: требование
-- к части проверяется один раз в ее родителе (число частей этого вида в родителе).
create table lst_DocParametreKind (
    DocParametreKindID int not null primary key,
    DocParametreKindName nvarchar(100) not null,
    DataTypeID int not null references lst_DataType (DataTypeID),
    OnceInParent bit not null default 0
);
insert into lst_DocParametreKind values (1, 'Шрифт', 3, 0);
insert into lst_DocParametreKind values (2, 'Размер шрифта', 1, 0);
insert into lst_DocParametreKind values (3, 'Межстрочный интервал', 2, 0);
insert into lst_DocParametreKind values (4, 'Верхнее поле', 2, 0);
insert into lst_DocParametreKind values (5, 'Нижнее поле', 2, 0);
insert into lst_DocParametreKind values (6, 'Левое поле', 2, 0);
insert into lst_DocParametreKind values (7, 'Правое поле', 2, 0);
insert into lst_DocParametreKind values (8, 'Абзацный отступ', 2, 0);
insert into lst_DocParametreKind values (9, 'Количество страниц', 4, 0);
insert into lst_DocParametreKind values (10, 'Количество пунктов (строк)', 4, 0);
insert into lst_DocParametreKind values (11, 'Количество структурных частей (глав)', 4, 1);

-- Виды структурных частей документа (TDocProvider.NUM_* в 003; 1 - документ)
create table lst_DocpartKind (
    DocpartKindID int not null primary key,
    DocpartKindName nvarchar(100) not null
);
insert into lst_DocpartKind values (1, 'Документ');
insert into lst_DocpartKind values (2, 'Аннотация');
insert into lst_DocpartKind values (4, 'Введение');
insert into lst_DocpartKind values (5, 'Основная часть');
insert into lst_DocpartKind values (6, 'Заключение');
insert into lst_DocpartKind values (7, 'Глоссарий');
insert into lst_DocpartKind values (8, 'Список использованных источников');
insert into lst_DocpartKind values (9, 'Приложения');
insert into lst_DocpartKind values (11, 'Основные данные о работе');
insert into lst_DocpartKind values (12, 'Содержание');
insert into lst_DocpartKind values (13, 'Список сокращений');
insert into lst_DocpartKind values (14, 'Определения');
insert into lst_DocpartKind values (15, 'Обозначения и сокращения');
insert into lst_DocpartKind values (16, 'Список использованных интернет-ресурсов');
insert into lst_DocpartKind values (17, 'Книги (учебники, учебные пособия и др.)');
insert into lst_DocpartKind values (18, 'Нормативные правовые акты');
insert into lst_DocpartKind values (19, 'Стандарты');
insert into lst_DocpartKind values (20, 'Патентные документы');
insert into lst_DocpartKind values (21, 'Депонированные научные работы');
insert into lst_DocpartKind values (22, 'Диссертации');
insert into lst_DocpartKind values (23, 'Сериальные и другие продолжающиеся ресурсы');
insert into lst_DocpartKind values (24, 'Газета');
insert into lst_DocpartKind values (25, 'Журнал');
insert into lst_DocpartKind values (26, 'Бюллетень');
insert into lst_DocpartKind values (27, 'Электронные ресурсы');

-- Шаблоны творческих работ по видам (TPKindID) и версиям; действующая - наибольшая готовая (Ready) версия,
-- предыдущая действует до ActionDateOfPreviousVersion следующей. Template - документ шаблона.
create table WorkTemplate (
    WorkTemplateID int not null primary key,
    TPKindID int not null,
    Version int not null,
    Ready bit not null default 0,
    Template varbinary null,
    SetNumberID int null,
    ActionDateOfPreviousVersion datetime null,
    unique (TPKindID, Version)
);

-- Структурные части шаблона (дерево по ParentDocPartID; Number - порядковый номер части среди частей родителя)
create table DocPart (
    DocPartID int not null primary key,
    WorkTemplateID int not null references WorkTemplate (WorkTemplateID),
    ParentDocPartID int null references DocPart (DocPartID),
    DocpartKindID int not null references lst_DocpartKind (DocpartKindID),
    Number int not null
);
create index IX_DocPart_WorkTemplateID on DocPart (WorkTemplateID);

-- Требования шаблона к частям
create table DocRequirement (
    DocRequirementID int not null primary key,
    DocPartID int not null references DocPart (DocPartID),
    DocParametreKindID int not null references lst_DocParametreKind (DocParametreKindID),
    Value nvarchar(255) not null,
    DocRequirementName nvarchar(255) not null,
    DocRequirementPosition int not null,
    IsVisible bit not null default 1
);
create index IX_DocRequirement_DocPartID on DocRequirement (DocPartID);

-- Допустимый процент оригинальности по видам творческих работ (029 CreativeWorkPlayer)
create table lst_OriginalityPercent (
    TPKindID int not null primary key,
    OriginalityPercent decimal(5, 2) not null
);

-- Договоры учащихся (на сервере - представление): Student - ФИО
create table vwStudyContract (
    StudyContractID int not null primary key,
    Student nvarchar(150) not null,
    FilialID int not null,
    StudyGroup nvarchar(50) null,
    ContractNumber nvarchar(20) not null
);

-- Творческие работы учащихся: пишет pr_AddCreativeWork базы dbBELRONOResult (029 CreativeWorkPlayer.ProcessDocument,
-- 028 ReferatRecensePlayer.ProcessDocument_disableNorm) - работа сессии, договор автора, ее тема, шаблон, отчет
-- нормоконтроля, файл, оценка, процент оригинальности и отчет антиплагиата; читает 023 (CreativeWorkLoader: WorkFile -
-- документ работы, выдаваемый рецензенту без данных автора; представления vwWorkParams, vwCreativeWorkParams):
-- TermTopicID - тема (dbProgressRegister fa_TermTopic), DiscipName - дисциплина, IsBinaryMark - работа оценивается зачетом.
create table CreativeWork (
    CreativeWorkID uniqueidentifier not null primary key,
    StudySessionID uniqueidentifier null,
    StudyContractID int null,
    Theme nvarchar(500) null,
    TermTopicID int null,
    DiscipName nvarchar(255) null,
    IsBinaryMark bit not null default 0,
    Technolog nvarchar(50) null,
    RoomNumber nvarchar(50) null,
    WorkTemplateID int null,
    Report image null,
    WorkFile image null,
    WorkFileName nvarchar(255) null,
    MarkKindID int null,
    OriginalityPercent float null,
    APAttachmentReport image null
);

-- Учебный материал, по которому написана работа: пишет pr_Add_CreativeWorkResource_v (028 ReferatRecensePlayer: вид
-- продукта материала 1, 145, 185, 212 и продукт или ресурс каталога), читает pr_Get_CreativeWorkResource (023: TPID -
-- продукт каталога или UrlLink - ссылка).
create table CreativeWorkResource (
    CreativeWorkID uniqueidentifier not null references CreativeWork (CreativeWorkID),
    TPKindID int null,
    ResourceID int null,
    TPID int null,
    UrlLink nvarchar(1024) null
);

-- Параметры оценивания работы (023 ReviewHandler "initialize": CreativeWorkID, TermTopicID; Evaluator: StudyContractID,
-- IsBinaryMark; dbProgressRegister spGetCreativeWorkForReview: StudyContractID)
create view vwWorkParams as
select CreativeWorkID, StudyContractID, TermTopicID, IsBinaryMark from CreativeWork;

-- Параметры работы (на сервере - представление): 023 ReviewControl, ReviewHandler "initialize" и dbProgressRegister
-- spGetCreativeWorkForReview - DiscipName; 028 ccSummaryControl.BuildSelfReviewHtml читает строки работ сессии
-- ("select * from vwCreativeWorkParams where CreativeWorkID in (...)").
create view vwCreativeWorkParams as
select CreativeWorkID, StudySessionID, Theme, WorkFileName, MarkKindID, DiscipName from CreativeWork;

-- Шкалы оценок рецензии (Evaluator 023, 028, 029: CriteriaID 101-104 - по зачету (IsBinaryMark) или баллам и
-- последнему этапу обучения договора (StudyContract.FinalStageID = 4); оценка MarkKindID за процент MinValue..MaxValue из 100)
create table lst_CriteriaDefinition (
    CriteriaID int not null,
    MarkKindID int not null,
    MinValue int not null,
    MaxValue int not null,
    primary key (CriteriaID, MarkKindID)
);

-- Процедуры - строки MSysQueries (EXEC имя аргументы: аргументы по порядку получают параметры из Parameters)
create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- 023 ReviewHandler ("initialize" самостоятельной работы, "resource"): "pr_Get_CreativeWorkResource '<CreativeWorkID>'" -
-- учебный материал работы (TPID, UrlLink); нет строки - материала нет
insert into MSysQueries (Name, Parameters, SQL) values ('pr_Get_CreativeWorkResource', '@CreativeWorkID',
'select TPID, UrlLink from CreativeWorkResource where CreativeWorkID = @CreativeWorkID');

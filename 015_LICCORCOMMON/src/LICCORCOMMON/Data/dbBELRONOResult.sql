-- Схема LIC-базы результатов учащегося: %APPDATA%\SYDALOR\LIC\<номер договора>\dbBELRONOResult.mdb.
-- Файл .mdb - файл SQLite, открываемый заменой System.Data.OleDb (stubs/Jet); создание: sqlite3 dbBELRONOResult.mdb < dbBELRONOResult.sql
-- Типы: int -> Int32, nvarchar(n) -> String, guid -> Guid, datetime -> DateTime, image -> Byte[] (Mono.Data.Sqlite).
-- Внешние ключи включает замена (PRAGMA foreign_keys = ON).

-- Сессии (NorlavexBELRONOResult.StudySession). В LIC-файле нет TutorID: TStudySessionLoaderLIC.SaveSession делает ее
-- вычисляемой перед записью. PlayerTypeID и LimitTime есть: новую сессию (LearningProductPresenter, таблица TSessionData
-- вне режима LICScheduler) SaveSession пишет с ними; читатели, что их удаляют (TStudySessionLoaderLIC.GetStudySession,
-- 024, 018), работают и с файлами без них. PersonalLessonID пишет SaveSession (018 копирует сессии без него).
-- Hash - поля строки, зашифрованные IRowSpecial (ключ - StudyContractID).
-- StudySessionStatusID: 1 NotStarted, 2 Started, 3 Finished, 5 Skipped (EStudySessionStatus).
create table StudySession (
    StudySessionID guid not null primary key,
    StudyContractID nvarchar(20) not null,
    TPID int not null,
    LessonID int not null,
    LessonSubKindID int not null,
    StartTime datetime not null,
    LimitTime datetime null,
    EndTime datetime null,
    ProcComplete int null,
    StudySessionStatusID int not null default 1,
    MarkKindID int null,
    MarkSourceID int not null,                      -- 4 BELRONO, 6 Tester
    PlayerTypeID int null,
    RoomNumber nvarchar(50) null,
    Hash image null,
    PersonalLessonID int null
);
create index IX_StudySession_StudyContractID on StudySession (StudyContractID, LessonID);

-- Состояния сессии по позициям (TStudySessionLoaderLIC.SetState/GetState, 018 TExchangeManager).
-- При удалении сессии удаляются и ее состояния.
create table StudySessionState (
    StudySessionStateID guid not null primary key,
    StudySessionID guid not null references StudySession (StudySessionID) on delete cascade,
    Position int not null,
    State image null,
    Hash image null
);
create index IX_StudySessionState_StudySessionID on StudySessionState (StudySessionID, Position);

-- Связь родительской и дочерней сессии (сдвоенный плеер 021; IStudySessionLoader.SaveDoublePlayerMap,
-- GetParentStudySessionID, GetChildStudySessions, DeleteChildSession). Удаление любой из сессий удаляет связь.
create table DoublePlayerMap (
    ParentStudySessionID guid not null references StudySession (StudySessionID) on delete cascade,
    ChildStudySessionID guid not null references StudySession (StudySessionID) on delete cascade,
    primary key (ParentStudySessionID, ChildStudySessionID)
);
create index IX_DoublePlayerMap_ChildStudySessionID on DoublePlayerMap (ChildStudySessionID);

-- Расписание (NorlavexBELRONOResult.Schedule; 024 TScheduleManager, TReportManager; 018)
create table Schedule (
    ScheduleID guid not null primary key,
    StudyContractID nvarchar(20) not null,
    PersonalLessonID int not null,
    LessonID int not null,
    TPID int not null,
    StartDate datetime not null,
    CreateDate datetime not null,
    EditDate datetime not null
);
create index IX_Schedule_StudyContractID on Schedule (StudyContractID);

-- Справочник плееров: LearningProductPresenter записывает в новую сессию PlayerTypeID плеера, который создала фабрика
-- (в LIC всегда TScormPlayer); загружается после входа вместе со справочниками профиля (TStudyContractLoader).
create table PlayerType (
    PlayerTypeID int not null primary key,
    PlayerClassName nvarchar(255) not null
);
insert into PlayerType (PlayerTypeID, PlayerClassName) values (1, 'Campus.Learning.Scorm.Common.TScormPlayer');

create table dbInfo (
    [Key] nvarchar(50) not null primary key,
    [Value] nvarchar(255) null
);
-- Версия базы: страница BelroNoVersion (032 BelroNoVersionPresenter.GetdbVersion)
insert into dbInfo ([Key], [Value]) values ('Version', '3.0.0.1');

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- IStudySessionLoader.SaveDoublePlayerMap: "exec pr_SaveDoublePlayerMap '<родитель>', '<дочерняя>';" - запись связи,
-- ничего не возвращает.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_SaveDoublePlayerMap', '@ParentStudySessionID, @ChildStudySessionID',
'insert into DoublePlayerMap (ParentStudySessionID, ChildStudySessionID) values (@ParentStudySessionID, @ChildStudySessionID)');

-- IStudySessionLoader.DeleteChildSession (кнопка "Вернуться к выбору типа" 021): "EXEC pr_DeleteChildSession @ParentStudySessionID" -
-- удаляет дочерние сессии родительской; их состояния и связи DoublePlayerMap удаляются каскадом. Ничего не возвращает.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_DeleteChildSession', '@ParentStudySessionID',
'delete from StudySession where StudySessionID in (select ChildStudySessionID from DoublePlayerMap where ParentStudySessionID = @ParentStudySessionID)');

-- Серверная редакция: творческие работы (028, 029). Процедуры пишут в базы рядом (dbProgressDoc, dbDictionary),
-- названные в теле как в SQL сервера (база..таблица).
-- 029 CreativeWorkPlayer.ProcessDocument, 028 ReferatRecensePlayer.ProcessDocument_disableNorm:
-- "EXEC pr_AddCreativeWork @StudySessionID, @Theme, @TermTopicID, @technolog, @roomnumber, @WorkTemplateID, @Report,
-- @WorkFile, @WorkFileName, @MarkKindID, @OriginalityPercent, @APAttachmentReport" - сохраняет работу сессии
-- (dbProgressDoc..CreativeWork) и возвращает ее CreativeWorkID.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_AddCreativeWork',
'@StudySessionID, @Theme, @TermTopicID, @technolog, @roomnumber, @WorkTemplateID, @Report, @WorkFile, @WorkFileName, @MarkKindID, @OriginalityPercent, @APAttachmentReport',
'insert into dbProgressDoc..CreativeWork (CreativeWorkID, StudySessionID, StudyContractID, Theme, TermTopicID, Technolog, RoomNumber, WorkTemplateID, Report,
    WorkFile, WorkFileName, MarkKindID, OriginalityPercent, APAttachmentReport)
select lower(hex(randomblob(4)) || ''-'' || hex(randomblob(2)) || ''-4'' || substr(hex(randomblob(2)), 2) || ''-'' ||
    substr(''89ab'', 1 + (abs(random()) % 4), 1) || substr(hex(randomblob(2)), 2) || ''-'' || hex(randomblob(6))),
    @StudySessionID, (select StudyContractID from StudySession where StudySessionID = @StudySessionID), @Theme, @TermTopicID,
    @technolog, @roomnumber, @WorkTemplateID, @Report, @WorkFile, @WorkFileName, @MarkKindID,
    @OriginalityPercent, @APAttachmentReport;
select CreativeWorkID from dbProgressDoc..CreativeWork where rowid = last_insert_rowid()');

-- 028 ReferatRecensePlayer.ProcessDocument_disableNorm: "EXEC pr_SaveNewTermTopicFromReferat_v @Theme, @LessonID, @TPID" -
-- тема реферат-рецензии (название материала) как новая тема справочника dbDictionary..fa_TermTopic; возвращает ее TermTopicID.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_SaveNewTermTopicFromReferat_v', '@Theme, @LessonID, @TPID',
'insert into dbDictionary..fa_TermTopic (Name) values (@Theme);
select last_insert_rowid() as TermTopicID');

-- 028 ReferatRecensePlayer.ProcessDocument_disableNorm: "EXEC pr_Add_CreativeWorkResource_v @CreativeWorkID, @TPKindID, @ResourceID" -
-- материал работы (вид продукта материала, продукт или ресурс каталога); ничего не возвращает.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_Add_CreativeWorkResource_v', '@CreativeWorkID, @TPKindID, @ResourceID',
'insert into dbProgressDoc..CreativeWorkResource (CreativeWorkID, TPKindID, ResourceID) values (@CreativeWorkID, @TPKindID, @ResourceID)');

-- Темы выпускных работ (подвиды занятий 121, 123, 124, 173, 177) с расширенной формулировкой: 029 CreativeWorkPlayer.GetExtendedTheme,
-- "exec pr_GetDiplomExtendedTheme @StudyContractID, @LessonSubKindID, @TermTopicID" - Theme (тема справочника), TermTopicID, ExtendedTheme.
create table DiplomTheme (
    StudyContractID nvarchar(20) not null,
    LessonSubKindID int not null,
    TermTopicID int not null,
    ExtendedTheme nvarchar(1000) not null,
    primary key (StudyContractID, LessonSubKindID)
);
insert into MSysQueries (Name, Parameters, SQL) values ('pr_GetDiplomExtendedTheme', '@StudyContractID, @LessonSubKindID, @TermTopicID',
'select t.Name as Theme, d.TermTopicID, d.ExtendedTheme from DiplomTheme d inner join dbDictionary..fa_TermTopic t on t.TermTopicID = d.TermTopicID
where d.StudyContractID = @StudyContractID and d.LessonSubKindID = @LessonSubKindID and d.TermTopicID = @TermTopicID');

-- Схема LIC-базы учебного плана учащегося: %APPDATA%\SYDALOR\LIC\<номер договора>\dbProgressRegister.mdb.
-- Файл .mdb - файл SQLite, открываемый заменой System.Data.OleDb (stubs/Jet); создание: sqlite3 dbProgressRegister.mdb < dbProgressRegister.sql
-- Типы колонок выбраны так, что Mono.Data.Sqlite отдает нужные типы .NET:
--   int -> Int32, nvarchar(n) -> String, guid -> Guid, bit -> Boolean, datetime -> DateTime, image -> Byte[], tinyint -> Byte.
-- Таблицы и колонки - те, что читает код: загрузчики NorlavexProgressRegister.xsd (без колонок, удаляемых в LIC:
-- StudyContract.IsBaseSchool/IsVUZPartner/VUZID, edu_LessonSubkind.AuditoriumTypeID, lst_Module.Description, и без
-- PersonalLesson.TPLessonID с Expression "0") и запросы SQL (015, 024, 031, 032).
-- Сохраненные запросы (EXEC имя аргументы) - строки MSysQueries: аргументы EXEC по порядку получают параметры из Parameters.

create table Student (
    StudentID nvarchar(20) not null primary key,
    Surname nvarchar(50) not null,
    Name nvarchar(50) not null,
    SecName nvarchar(50) null,
    BirthDate datetime not null,
    Comment nvarchar(255) null,
    StdPhoto image null,
    StdRFCard nvarchar(50) null
);

create table StudyContract (
    StudyContractID nvarchar(20) not null primary key,
    ContractNumber nvarchar(50) not null,
    StudentID nvarchar(20) not null references Student (StudentID),
    StudyGroup nvarchar(50) null,
    WebRegistrationID guid null
);
create index IX_StudyContract_ContractNumber on StudyContract (ContractNumber);

create table lng_Language (
    LanguageID int not null primary key,
    Code nvarchar(10) not null unique               -- имя культуры: ru-RU, en-US
);

create table ctg_TPKind (
    TPKindID int not null primary key,
    Code nvarchar(50) not null,
    Name nvarchar(255) not null,
    FName nvarchar(255) null,
    LessonSubkindID int null
);

create table lang_TPKind (
    TPKindID int not null references ctg_TPKind (TPKindID),
    LanguageID int not null references lng_Language (LanguageID),
    Name nvarchar(255) not null,
    primary key (TPKindID, LanguageID)
);

-- LoadDate: дата загрузки продукта для ITrainingProduct.GetLoadDate() (перезагрузка кэша продукта, TInternalProductLoader)
create table TrainingProduct (
    TPID int not null primary key,
    TPCode nvarchar(50) not null,
    TPKindID int not null references ctg_TPKind (TPKindID),
    TPName nvarchar(255) null,
    TPNameNII nvarchar(255) null,
    TPProducerCode nvarchar(50) null,
    LoadDate datetime null
);

create table lst_ModDiscip (
    ModDiscipID int not null primary key,
    Code nvarchar(50) not null,
    Name nvarchar(255) not null
);

create table lst_ModDiscipVersion (
    ModDiscipVersionID int not null primary key,
    ModDiscipID int not null references lst_ModDiscip (ModDiscipID)
);

create table lst_ModuleName (
    ModuleNameID int not null primary key,
    Name nvarchar(255) not null
);

create table lst_Module (
    ModuleID int not null primary key,
    ModuleNameID int not null,
    ModDiscipVersionID int not null references lst_ModDiscipVersion (ModDiscipVersionID),
    Code nvarchar(50) not null
);

create table edu_ModDiscipGroup (
    ModDiscipGroupID int not null primary key
);

create table edu_ModDiscipGroupMap (
    ModDiscipGroupID int not null,
    ModDiscipID int not null references lst_ModDiscip (ModDiscipID),
    primary key (ModDiscipGroupID, ModDiscipID)
);

-- Duration - длительность в академических часах (024 TScheduleManager, TReportManager)
create table edu_LessonSubkind (
    LessonSubkindID int not null primary key,
    Name nvarchar(255) not null,
    FName nvarchar(255) null,
    Duration int not null
);

create table lst_MarkKind (
    MarkKindID int not null primary key,
    Name nvarchar(50) not null,
    SName nvarchar(10) null,
    FName nvarchar(255) null,
    IsBad bit not null,
    Meaning int not null
);

-- Подписанные таблицы (TSignedTableLoader): Hash - поля строки, зашифрованные DES с ключом из значения первичного ключа.
create table edu_TestCondition (
    TestConditionID int not null primary key,
    QuestionCount int not null,
    TestTime int not null,                          -- минуты
    Hash image not null
);

create table edu_TestConditionMap (
    TestConditionMapID int not null primary key,
    LessonSubkindID int not null,
    TPKindID int not null,
    ModDiscipGroupID int not null,
    TestConditionID int not null references edu_TestCondition (TestConditionID),
    Hash image not null
);

create table edu_Evaluation (
    EvaluationID int not null primary key,
    TestConditionID int not null,
    MarkKindID int not null,
    MinResult tinyint not null,                     -- минимальный процент для оценки
    Hash image not null
);

create table edu_AttemptNumber (
    LessonSubkindID int not null primary key,
    AttemptNumber int not null,                     -- ELessonProcessPolitic (5 - TillFirtsPositive)
    Hash image not null
);

create table lang_LessonSubkind (
    LessonSubkindID int not null,
    LanguageID int not null,
    Name nvarchar(255) not null,
    primary key (LessonSubkindID, LanguageID)
);

create table lang_MarkKind (
    MarkKindID int not null,
    LanguageID int not null,
    Name nvarchar(50) not null,
    primary key (MarkKindID, LanguageID)
);

create table lang_ModDiscip (
    ModDiscipID int not null,
    LanguageID int not null,
    Name nvarchar(255) not null,
    primary key (ModDiscipID, LanguageID)
);

create table lang_Module (
    ModuleID int not null,
    LanguageID int not null,
    Name nvarchar(255) not null,
    primary key (ModuleID, LanguageID)
);

create table lang_ModuleName (
    ModuleNameID int not null,
    LanguageID int not null,
    Name nvarchar(255) not null,
    primary key (ModuleNameID, LanguageID)
);

-- Занятие учебного плана договора. SemesterID читает только TProductChecker ("Вставьте диск за семестр N").
create table PersonalLesson (
    PersonalLessonID int not null primary key,
    LessonID int not null,
    LessonNumber int not null,
    LessonSubkindID int not null,
    ModuleID int not null references lst_Module (ModuleID),
    StudyContractID nvarchar(20) not null,
    SemesterID int null
);
create index IX_PersonalLesson_StudyContractID on PersonalLesson (StudyContractID, LessonID);

-- Продукты занятия (024 TScheduleManager; pr_GetStudentLessons). IsSelfEducation - занятие самообразования
-- (TSelectProductLogic: IsSelfEducationValue).
create table TrainingProduct_Lesson (
    TrainingProduct_LessonID int not null primary key,
    PersonalLessonID int not null references PersonalLesson (PersonalLessonID),
    TPID int not null references TrainingProduct (TPID),
    IsSelfEducation bit not null default 0
);
create index IX_TrainingProduct_Lesson_PersonalLessonID on TrainingProduct_Lesson (PersonalLessonID);

-- Зависимости занятий: DependentLessonID доступно после успешного LessonID (TLessonDependencyChecker)
create table LessonMap (
    LessonID int not null,
    DependentLessonID int not null,
    primary key (LessonID, DependentLessonID)
);

create table dbInfo (
    [Key] nvarchar(50) not null primary key,
    [Value] nvarchar(255) null
);
-- Версия профиля: режим LICScheduler требует >= 3.0.0.1 (032 DefaultPagePresenter.IsLICProfileNew)
insert into dbInfo ([Key], [Value]) values ('ProfileVersion', '3.0.0.1');
-- Версия базы: страница BelroNoVersion (032 BelroNoVersionPresenter.GetdbVersion)
insert into dbInfo ([Key], [Value]) values ('Version', '3.0.0.1');

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- TStudySessionLoaderLIC.GetTPLessonList: "exec pr_GetTPLesson <StudyContractID>,<TechnologyID>", читает int TPLessonID.
-- В LIC занятий учебной программы нет (PersonalLesson.TPLessonID - Expression "0"), поэтому для договора
-- с занятиями - одна строка TPLessonID = 0; @TechnologyID не используется (профиль выгружен для одной технологии).
insert into MSysQueries (Name, Parameters, SQL) values ('pr_GetTPLesson', '@StudyContractID, @TechnologyID',
'select distinct 0 as TPLessonID from PersonalLesson where StudyContractID = @StudyContractID');

-- TStudyContractLoader.CheckAllowNewSession: "exec pr_CheckAllowNewSession '<StudyContractID>'", ровно одна строка:
-- AllowNewSession (int, 0 - лимит исчерпан) и Period (часы, для сообщения). Локальный профиль лимита не имеет.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_CheckAllowNewSession', '@StudyContractID',
'select 1 as AllowNewSession, 24 as Period');

-- 032 LoginPresenter.CheckIPAccess (при GlobalSettings/CheckIP = true): "exec pr_CheckAccessEnabled @StudyContractID, @IP",
-- null - доступ запрещен. Локальный профиль адресов не ограничивает: строка есть для известного договора.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_CheckAccessEnabled', '@StudyContractID, @IP',
'select 1 as AccessEnabled from StudyContract where StudyContractID = @StudyContractID');

-- 031 TSelectProductLogic.GetTrainingProductForContractEx (режимы кроме Light):
-- "exec pr_GetStudentLessons '<StudyContractID>', '<культура UI>','<TechnologyID>'" - продукты занятий договора,
-- ключ TrainingProduct_LessonID; названия на языке культуры (lang_*), иначе основные. Читаются: LessonID, TPID,
-- LessonSubkindID, PersonalLessonID (int), IsSelfEducationValue (bool), HasAccess (Equals(false)),
-- PayStatusID (int, при CheckPayments), колонки сетки LessonNumber, DiscipName, ModuleName, AudTypeName,
-- SubKindName, TPKindName. Типов аудиторий в LIC нет: AudTypeName = null; оплаты и закрытия доступа нет.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_GetStudentLessons', '@StudyContractID, @Culture, @TechnologyID',
'select tpl.TrainingProduct_LessonID, p.PersonalLessonID, p.LessonID, p.LessonNumber, p.LessonSubkindID, tpl.TPID, tp.TPKindID,
       coalesce(lmd.Name, md.Name) as DiscipName,
       coalesce(lmn.Name, mn.Name) as ModuleName,
       null as AudTypeName,
       coalesce(llsk.Name, lsk.Name) as SubKindName,
       coalesce(ltk.Name, tk.Name) as TPKindName,
       tpl.IsSelfEducation as IsSelfEducationValue,
       1 as HasAccess,
       1 as PayStatusID
from PersonalLesson p
     inner join TrainingProduct_Lesson tpl on tpl.PersonalLessonID = p.PersonalLessonID
     inner join TrainingProduct tp on tp.TPID = tpl.TPID
     inner join ctg_TPKind tk on tk.TPKindID = tp.TPKindID
     inner join lst_Module m on m.ModuleID = p.ModuleID
     inner join lst_ModuleName mn on mn.ModuleNameID = m.ModuleNameID
     inner join lst_ModDiscipVersion mdv on mdv.ModDiscipVersionID = m.ModDiscipVersionID
     inner join lst_ModDiscip md on md.ModDiscipID = mdv.ModDiscipID
     inner join edu_LessonSubkind lsk on lsk.LessonSubkindID = p.LessonSubkindID
     left join lng_Language lng on lng.Code = @Culture
     left join lang_ModDiscip lmd on lmd.ModDiscipID = md.ModDiscipID and lmd.LanguageID = lng.LanguageID
     left join lang_ModuleName lmn on lmn.ModuleNameID = mn.ModuleNameID and lmn.LanguageID = lng.LanguageID
     left join lang_LessonSubkind llsk on llsk.LessonSubkindID = lsk.LessonSubkindID and llsk.LanguageID = lng.LanguageID
     left join lang_TPKind ltk on ltk.TPKindID = tk.TPKindID and ltk.LanguageID = lng.LanguageID
where p.StudyContractID = @StudyContractID
order by md.Name, p.LessonNumber, tpl.TrainingProduct_LessonID');

-- Продукты на выбор у занятия "выбор типа занятия" (021 MultipleProductPlayer, серверная редакция): у занятия
-- MultipleLessonID с продуктом MultipleTPID - занятия LessonID с продуктом TPID; NextRowID - строка, предварительным
-- этапом которой служит эта (цепочка кончается строкой без NextRowID - самим выбираемым типом занятия).
create table MultiplePlayerProduct (
    RowID int not null primary key,
    MultipleLessonID int not null,
    MultipleTPID int not null,
    LessonID int not null,
    TPID int not null,
    NextRowID int null references MultiplePlayerProduct (RowID)
);

-- 021 MultipleProductPlayer.GetMultipleTrainingProductList: "exec pr_Get_MultiplePlayerProducts @StudyContractID,
-- @LessonID, @TPID" - продукты на выбор занятия LessonID с продуктом TPID, занятия которых есть в плане договора:
-- RowID, NextRowID (int, null - выбираемый тип), TPID, TPKindID, LessonID, LessonSubkindID, LSKName (название подвида).
insert into MSysQueries (Name, Parameters, SQL) values ('pr_Get_MultiplePlayerProducts', '@StudyContractID, @LessonID, @TPID',
'select m.RowID, m.NextRowID, m.TPID, tp.TPKindID, m.LessonID, p.LessonSubkindID, lsk.FName as LSKName
from MultiplePlayerProduct m
     inner join PersonalLesson p on p.LessonID = m.LessonID and p.StudyContractID = @StudyContractID
     inner join TrainingProduct tp on tp.TPID = m.TPID
     inner join edu_LessonSubkind lsk on lsk.LessonSubkindID = p.LessonSubkindID
where m.MultipleLessonID = @LessonID and m.MultipleTPID = @TPID
order by m.RowID');

-- Серверная редакция (023, 027, 028, 029: контроллер открывает dbProgressRegister файлом профиля, TLICDbConfigurator). Таблицы
-- других баз сохраненные запросы называют "база..имя": файлы база.mdb рядом с этим (замена Jet их присоединяет).

-- Виды нарушений в работах (023 ReviewControl, 027 SQL.GetDelictList, 028 ccSummaryControl.BuildSelfReviewHtml:
-- DelictKindID = 1 - нарушения в работах, кроме 21)
create table cop_DelictType (
    DelictTypeID int not null primary key,
    DelictName nvarchar(255) not null,
    DelictKindID int not null
);

-- Темы творческих работ (023 ReviewHandler "initialize": Name по TermTopicID работы, dbProgressDoc vwWorkParams)
create table fa_TermTopic (
    TermTopicID int not null primary key,
    Name nvarchar(500) not null
);

-- 023 ReviewHandler "find": "exec spGetCreativeWorkForReview @StudyContractID = <договор>, @LessonID = <занятие>" -
-- творческие работы (CreativeWorkID) других учащихся по дисциплине занятия рецензирования, не больше трех
-- (вместе с эталонами и образцами нарушений рецензент получает пять работ)
insert into MSysQueries (Name, Parameters, SQL) values ('spGetCreativeWorkForReview', '@StudyContractID, @LessonID',
'select w.CreativeWorkID
from dbProgressDoc..vwWorkParams w
     inner join dbProgressDoc..vwCreativeWorkParams p on p.CreativeWorkID = w.CreativeWorkID
where w.StudyContractID <> @StudyContractID
  and p.DiscipName = (select md.Name from PersonalLesson l
                          inner join lst_Module m on m.ModuleID = l.ModuleID
                          inner join lst_ModDiscipVersion v on v.ModDiscipVersionID = m.ModDiscipVersionID
                          inner join lst_ModDiscip md on md.ModDiscipID = v.ModDiscipID
                      where l.StudyContractID = @StudyContractID and l.LessonID = @LessonID)
order by w.CreativeWorkID
limit 3');

-- 027 SessionWorkLoader: "exec spGetWorksForReview @StudyContractID = <договор>, @LessonID = <занятие>" - работы
-- (WorkID, dbReviewing vwWorkParams) других учащихся по дисциплине занятия оценивания, не больше десяти
insert into MSysQueries (Name, Parameters, SQL) values ('spGetWorksForReview', '@StudyContractID, @LessonID',
'select w.WorkID
from dbReviewing..vwWorkParams w
where w.StudyContractID <> @StudyContractID
  and w.DiscipName = (select md.Name from PersonalLesson l
                          inner join lst_Module m on m.ModuleID = l.ModuleID
                          inner join lst_ModDiscipVersion v on v.ModDiscipVersionID = m.ModDiscipVersionID
                          inner join lst_ModDiscip md on md.ModDiscipID = v.ModDiscipID
                      where l.StudyContractID = @StudyContractID and l.LessonID = @LessonID)
order by w.WorkID
limit 10');

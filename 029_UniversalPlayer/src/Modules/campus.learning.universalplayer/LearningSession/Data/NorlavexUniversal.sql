-- Таблицы универсального плеера (029) в базе результатов учащегося dbBELRONOResult (LIC: файл SQLite
-- %APPDATA%\SYDALOR\LIC\<номер договора>\dbBELRONOResult.mdb, открываемый заменой System.Data.OleDb).
-- Таблицы и колонки совпадают с NorlavexUniversal.xsd: адаптеры строятся по колонкам DataSet (TUniversalDataProvider).
-- Типы: guid -> Guid, int -> Int32, bit -> Boolean, decimal -> Decimal, nvarchar(n) -> String.

-- Пункты меню сессии: узлы продукта (или группы) в порядке показа, с состоянием ответа.
-- NodeType - тип узла продукта ("группа", "1".."6", "слайд", "HTMLText", "gt", ...); AttemptsRemaining -1 - без ограничения.
create table MenuNode (
    MenuNodeID guid not null primary key,
    StudySessionID guid not null,
    NodeID guid not null,
    ParentID guid null,
    Caption nvarchar(255) null,
    OrderNumber int not null default 0,
    NodeType nvarchar(50) not null,
    IsActiveNode bit not null default 0,
    IsEnabled bit not null default 1,
    IsAnswered bit not null default 0,
    AttemptsRemaining int not null default -1,
    NodeResult decimal null,
    DoShowRightAnswer bit not null default 0
);
create index IX_MenuNode_StudySessionID on MenuNode (StudySessionID);

-- Варианты вопроса с выбором в показанном порядке и выбор учащегося.
create table ManyManyAnswer (
    ManyManyAnswerID guid not null primary key,
    MenuNodeID guid not null,
    AnswerID guid not null,
    OrderNumber int not null default 0,
    IsUserAnswer bit not null default 0
);
create index IX_ManyManyAnswer_MenuNodeID on ManyManyAnswer (MenuNodeID);

-- Пары соответствия (списки, глоссарий, логическая схема).
create table MatchListAnswer (
    MatchListAnswerID guid not null primary key,
    MenuNodeID guid not null,
    AnswerID1 guid not null,
    AnswerID2 guid not null,
    OrderNumber int not null default 0
);
create index IX_MatchListAnswer_MenuNodeID on MatchListAnswer (MenuNodeID);

-- Пары текстов задания ТКК.
create table TextPair (
    TextPairID guid not null primary key,
    MenuNodeID guid not null,
    OrderNumber int not null default 0,
    Text1 nvarchar(4000) null,
    Text2 nvarchar(4000) null
);
create index IX_TextPair_MenuNodeID on TextPair (MenuNodeID);

-- Ответ на открытый вопрос.
create table OpenAnswer (
    MenuNodeID guid not null primary key,
    AnswerText nvarchar(4000) null
);

-- Варианты вопроса на упорядочивание: показанный порядок и место, выбранное учащимся (-1 - не выбрано).
create table OrderAnswer (
    OrderAnswerID guid not null primary key,
    MenuNodeID guid not null,
    AnswerID guid not null,
    OrderNumber int not null default 0,
    UserOrderNumber int not null default -1
);
create index IX_OrderAnswer_MenuNodeID on OrderAnswer (MenuNodeID);

-- Тема творческой работы учащегося по дисциплине модуля (CreativeWorkPlayer.GetCurrentTheme):
-- "exec pr_GetCreativeWorkTheme @StudyContractID, @LessonID, @LessonSubKindID, @TPID, @ModDiscipID" - Theme, TermTopicID.
create table TermTopicStudent (
    StudyContractID nvarchar(20) not null,
    ModDiscipID int not null,
    TermTopicID int null,
    Theme nvarchar(255) not null,
    primary key (StudyContractID, ModDiscipID)
);
insert into MSysQueries (Name, Parameters, SQL) values ('pr_GetCreativeWorkTheme', '@StudyContractID, @LessonID, @LessonSubKindID, @TPID, @ModDiscipID',
'select Theme, TermTopicID from TermTopicStudent where StudyContractID = @StudyContractID and ModDiscipID = @ModDiscipID');

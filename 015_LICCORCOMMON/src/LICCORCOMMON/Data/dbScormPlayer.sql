-- Схема хранилища попыток приложения-проигрывателя SCORM (БД dbScormPlayer, таблицы Microsoft LearningComponents,
-- которые читает NorlavexTraining): файл .mdb - файл SQLite, открываемый заменой System.Data.OleDb (stubs/Jet);
-- создание: sqlite3 dbScormPlayer.mdb < dbScormPlayer.sql. Заполняет проигрыватель (stubs/ScormPlayer),
-- читает TScormPlayer (025) при завершении сессии.

-- Пакет: каталог с imsmanifest.xml
create table PackageItem (
    Id integer not null primary key autoincrement,
    Location nvarchar(1024) not null             -- снимок пакета на момент создания попытки
);

-- Пункт пакета (item манифеста): ActivityIdFromManifest - идентификатор пункта ("Node_<NodeID>"),
-- DataModelCache - XML пункта манифеста (selectCount, objectiveMeasureWeight для вычислителей оценки)
create table ActivityPackageItem (
    Id integer not null primary key autoincrement,
    PackageId int not null references PackageItem (Id),
    ActivityIdFromManifest nvarchar(255) not null,
    Title nvarchar(255) null,
    ResourceHref nvarchar(1024) null,            -- страница SCO относительно каталога пакета; у групп - null
    ParentActivityId int null,
    OrderNumber int not null default 0,
    DataModelCache ntext null
);
create index IX_ActivityPackageItem_PackageId on ActivityPackageItem (PackageId);

-- Попытка учащегося
create table AttemptItem (
    Id integer not null primary key autoincrement,
    PackageId int not null references PackageItem (Id),
    LearnerId nvarchar(50) not null,
    LearnerName nvarchar(255) null,
    StartedTimestamp datetime not null,
    FinishedTimestamp datetime null
);

-- Пункт попытки: SequencingDataCache - <item><score scaled="..."/></item> (cmi.score.scaled),
-- DataModelCache - <item><interactions><interaction id="..." learnerResponse="..."/></interactions></item>
create table ActivityAttemptItem (
    Id integer not null primary key autoincrement,
    AttemptId int not null references AttemptItem (Id),
    ActivityPackageId int not null references ActivityPackageItem (Id),
    SequencingDataCache ntext null,
    DataModelCache ntext null
);
create index IX_ActivityAttemptItem_AttemptId on ActivityAttemptItem (AttemptId);

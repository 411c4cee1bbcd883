-- Схема базы почтовой рассылки dbMessaging серверной редакции (MS SQL Server) для замены System.Data.SqlClient: файл
-- dbMessaging.mdb - файл SQLite (DataBaseSection "dbMessaging"); создание: sqlite3 dbMessaging.mdb < dbMessaging.sql.
-- Таблицы и колонки - те, что пишет 022 StartPracticHandler (pr_AddMessageWithAttachment).

create table MSysQueries (
    Name text not null primary key,
    Parameters text,
    SQL text not null
);

-- Письма в очереди рассылки: вид письма (код, язык), адрес и данные для шаблона письма (XML).
create table Message (
    MessageID integer not null primary key autoincrement,
    MessageTypeCode nvarchar(50) not null,
    LanguageCode nvarchar(10) not null,
    Address nvarchar(255) not null,
    XmlData ntext null,
    CreateDate datetime not null default current_timestamp
);

-- Вложения писем: файл (путь в папке рассылки) и имя, под которым он вложен.
create table MessageAttachment (
    MessageAttachmentID integer not null primary key autoincrement,
    MessageID int not null references Message (MessageID),
    FilePath nvarchar(500) not null,
    AttachmentName nvarchar(255) not null
);

-- 022 StartPracticHandler.SaveDocuments (в транзакции dbMessaging): "EXEC pr_AddMessageWithAttachment @messageTypeCode,
-- @languageCode, @address, @filePath, @attachmentName, @xmlData" - ставит письмо с вложением в очередь; возвращает MessageID.
insert into MSysQueries (Name, Parameters, SQL) values ('pr_AddMessageWithAttachment', '@MessageTypeCode, @LanguageCode, @Address, @FilePath, @AttachmentName, @XmlData',
'insert into Message (MessageTypeCode, LanguageCode, Address, XmlData) values (@MessageTypeCode, @LanguageCode, @Address, @XmlData);
insert into MessageAttachment (MessageID, FilePath, AttachmentName) values (last_insert_rowid(), @FilePath, @AttachmentName);
select MessageID from MessageAttachment where MessageAttachmentID = last_insert_rowid()');

-- Схема базы контингента ContingentC серверной редакции (MS SQL Server) для замены System.Data.SqlClient: файл
-- ContingentC.mdb - файл SQLite (DataBaseSection "ContingentC"; его же присоединяют запросы dbPractic, называющие
-- ContingentC..Event); создание: sqlite3 ContingentC.mdb < ContingentC.sql. Таблицы и колонки - те, что читает код.

-- События договоров: 022 StartPracticPlayer.AllowPractic - практика разрешена, когда по событию практики договора
-- (EventTypeID 119) издан приказ (OrderID).
create table Event (
    EventGUID guid not null primary key,
    EventTypeID int not null,
    OrderID int null
);

-- Пользователи: 022 StartPracticHandler - адрес почты пользователя (UserID - имя пользователя forms-аутентификации).
create table [User] (
    UserID nvarchar(50) not null primary key,
    Email nvarchar(255) null
);

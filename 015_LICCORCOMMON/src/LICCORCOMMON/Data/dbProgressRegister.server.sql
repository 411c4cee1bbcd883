-- Колонки dbProgressRegister серверной редакции (MS SQL Server), которых нет в базе профиля LIC: выполняется после
-- dbProgressRegister.sql и данных профиля (их вставки перечисляют значения колонок LIC по порядку):
-- sqlite3 dbProgressRegister.mdb < dbProgressRegister.server.sql

-- Итоговый этап договора: Evaluator самооценки творческой работы (028, 029) берет критерий оценки с учетом
-- FinalStageID = 4 ("select FinalStageID from StudyContract where StudyContractID = ...").
alter table StudyContract add column FinalStageID int null;

-- Продукт занятия: 028 SummaryHttpModule находит занятие сессии (pl.TPID = ss.TPID) и продукт штудирования модуля (pl2.TPID).
alter table PersonalLesson add column TPID int null;

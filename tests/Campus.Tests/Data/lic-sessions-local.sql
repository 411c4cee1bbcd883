-- Сессии того же профиля на машине учащегося после lic-sessions.sql: занятие 3 здесь завершено (в архиве учреждения
-- оно не завершено), занятие 2 пройдено только здесь. Выгрузка архива учреждения на эту машину их сливает (Merge).
update StudySession set EndTime = '2026-02-02 11:00:00', ProcComplete = 100, StudySessionStatusID = 3, MarkKindID = 1
where StudySessionID = '33333333-3333-3333-3333-333333333333';
insert into StudySession (StudySessionID, StudyContractID, TPID, LessonID, LessonSubKindID, StartTime, EndTime, ProcComplete, StudySessionStatusID, MarkKindID, MarkSourceID)
values ('55555555-5555-5555-5555-555555555555', '1001', 10, 2, 1, '2026-02-03 10:00:00', '2026-02-03 10:20:00', 80, 3, 2, 6);

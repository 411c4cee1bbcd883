-- Сессии профиля K-1001 для обмена профилями (018): занятие 1 завершено, у него два состояния - результат SCORM и
-- лишнее (его убирает упаковка профиля); занятие 3 начато и не завершено (в архив профиля не попадает), его состояние
-- занимает место в файле, которое освобождает сжатие.
insert into StudySession (StudySessionID, StudyContractID, TPID, LessonID, LessonSubKindID, StartTime, EndTime, ProcComplete, StudySessionStatusID, MarkKindID, MarkSourceID)
values ('11111111-1111-1111-1111-111111111111', '1001', 10, 1, 1, '2026-02-01 10:00:00', '2026-02-01 10:30:00', 95, 3, 1, 6);
insert into StudySession (StudySessionID, StudyContractID, TPID, LessonID, LessonSubKindID, StartTime, EndTime, ProcComplete, StudySessionStatusID, MarkKindID, MarkSourceID)
values ('33333333-3333-3333-3333-333333333333', '1001', 10, 3, 2, '2026-02-02 10:00:00', null, null, 2, null, 6);
insert into StudySessionState values ('11111111-0000-0000-0000-000000000001', '11111111-1111-1111-1111-111111111111', 0, cast('<NorlavexScormResult ProcComplete="95" />' as blob), null);
insert into StudySessionState values ('11111111-0000-0000-0000-000000000002', '11111111-1111-1111-1111-111111111111', 1, cast('<cmi.suspend_data />' as blob), null);
insert into StudySessionState values ('33333333-0000-0000-0000-000000000001', '33333333-3333-3333-3333-333333333333', 0, randomblob(200000), null);

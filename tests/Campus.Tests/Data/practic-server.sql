-- Плееры серверной редакции (PracticServerTests): занятия договора 1001 с курсом TPID 10 в dbProgressRegister и строки
-- баз серверной редакции, присоединенных к нему под своими именами (dbMajor, dbPractic, ContingentC, dbPlanningEvents);
-- у занятия - продукт (TPID, колонка серверной редакции, dbProgressRegister.server.sql).
insert into edu_LessonSubkind values (170, 'Рабочий учебник', 'Работа с рабочим учебником', 2);
insert into edu_LessonSubkind values (180, 'Выбор типа', 'Выбор типа занятия', 2);
insert into edu_LessonSubkind values (190, 'Практика', 'Начало практики', 2);
insert into edu_LessonSubkind values (4, 'Творческая работа', 'Творческая работа', 2);
insert into PersonalLesson values (301, 301, 11, 180, 1, '1001', 1, 10);
insert into PersonalLesson values (302, 302, 12, 170, 1, '1001', 1, 10);
insert into PersonalLesson values (303, 303, 13, 1, 1, '1001', 1, 10);
insert into PersonalLesson values (304, 304, 14, 4, 1, '1001', 1, 10);
insert into PersonalLesson values (305, 305, 15, 190, 1, '1001', 1, 10);
insert into TrainingProduct_Lesson values (301, 301, 10, 0);
insert into TrainingProduct_Lesson values (302, 302, 10, 0);
insert into TrainingProduct_Lesson values (303, 303, 10, 0);
insert into TrainingProduct_Lesson values (304, 304, 10, 0);
insert into TrainingProduct_Lesson values (305, 305, 10, 0);
-- выбор типа занятия 301: рабочий учебник (302) после теста (303) или творческая работа (304); методист открыл 302
insert into MultiplePlayerProduct values (1, 301, 10, 303, 10, 2);
insert into MultiplePlayerProduct values (2, 301, 10, 302, 10, null);
insert into MultiplePlayerProduct values (3, 301, 10, 304, 10, null);
insert into dbMajor.PersonalLessonAccess values (302, 1);
insert into dbMajor.PersonalLessonAccess values (304, 0);
-- практика занятия 305 по дисциплине 1 (сезон 3), событие практики договора; пользователь учащегося
insert into ContingentC.Event values ('3f2504e0-4f89-11d3-9a0c-0305e82c3301', 119, null);
insert into dbPractic.ContractPractice (ContractPracticeID, StudyContractID, ModDiscipID, LessonID, PracticeSeasonID, EventGUID)
values (7, 1001, 1, 305, 3, '3f2504e0-4f89-11d3-9a0c-0305e82c3301');
insert into dbPractic.dbInfo values ('basePracticTaskPath', '\\files\practic');
insert into ContingentC.[User] values ('u1001', 'ivanov@example.com');
insert into ContingentC.Identification values ('u1001', 'S1');
-- оценка творческой работы занятия 304 ждет проверки на антиплагиат
insert into dbPlanningEvents.CreativeWorkMarkNotification (StudyContractID, LessonID, TPID) values ('1001', 304, 10);

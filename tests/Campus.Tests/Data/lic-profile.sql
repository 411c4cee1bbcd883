-- Профиль LIC для тестов: один студент с договором 1001 (номер K-1001), одна дисциплина, три занятия
-- (1 и 2 - тесты, 3 - лекция; занятие 2 доступно после положительной оценки за занятие 1), курс SCORM TPID 10.
-- Колонки Hash подписанных таблиц (edu_*) заполняет тест (TInnerRowGuard, ключ - значение первичного ключа).
insert into Student values ('S1', 'Иванов', 'Иван', 'Иванович', '1990-01-01 00:00:00', null, null, null);
insert into StudyContract values ('1001', 'K-1001', 'S1', 'Г-1', null, null);
insert into lng_Language values (1, 'ru-RU');
insert into lng_Language values (2, 'en-US');
insert into ctg_TPKind values (1, 'SCORM', 'Курс SCORM', 'Курс', 1);
insert into TrainingProduct values (10, 'TP10', 1, 'Алгебра, курс', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into lst_ModDiscip values (1, 'MATH', 'Математика');
insert into lst_ModDiscipVersion values (1, 1);
insert into lst_ModuleName values (1, 'Алгебра');
insert into lst_Module values (1, 1, 1, 'M1');
insert into edu_ModDiscipGroup values (1);
insert into edu_ModDiscipGroupMap values (1, 1);
insert into edu_LessonSubkind values (1, 'Тест', 'Тестирование', 2);
insert into edu_LessonSubkind values (2, 'Лекция', 'Лекция', 1);
insert into lst_MarkKind values (1, 'отлично', '5', null, 0, 5);
insert into lst_MarkKind values (2, 'хорошо', '4', null, 0, 4);
insert into lst_MarkKind values (3, 'удовлетворительно', '3', null, 0, 3);
insert into lst_MarkKind values (4, 'неудовлетворительно', '2', null, 1, 2);
insert into edu_TestCondition values (1, 10, 30, X'00');
insert into edu_TestConditionMap values (1, 1, 1, 1, 1, X'00');
insert into edu_TestConditionMap values (2, 2, 1, 1, 1, X'00');
insert into edu_Evaluation values (1, 1, 4, 0, X'00');
insert into edu_Evaluation values (2, 1, 3, 50, X'00');
insert into edu_Evaluation values (3, 1, 2, 70, X'00');
insert into edu_Evaluation values (4, 1, 1, 90, X'00');
-- тесты: одна попытка (OnlyOneTry); лекции: без ограничений (Unlimited)
insert into edu_AttemptNumber values (1, 2, X'00');
insert into edu_AttemptNumber values (2, 0, X'00');
insert into PersonalLesson values (101, 1, 1, 1, 1, '1001', 1);
insert into PersonalLesson values (102, 2, 2, 1, 1, '1001', 1);
insert into PersonalLesson values (103, 3, 3, 2, 1, '1001', 1);
insert into TrainingProduct_Lesson values (1, 101, 10, 0);
insert into TrainingProduct_Lesson values (2, 102, 10, 0);
insert into TrainingProduct_Lesson values (3, 103, 10, 0);
insert into LessonMap values (1, 2);

-- Занятия учебных работ для тестов плееров (PlayersTests): подвиды занятий и занятия договора 1001 с курсом TPID 10.
-- Плееры и элементы подвидов занятий назначает web.config теста (LearningProductPlayerFactory, LearningProductPlayerControls).
insert into edu_LessonSubkind values (137, 'Экспертная оценка', 'Студенческая экспертная оценка реферата', 2);
insert into edu_LessonSubkind values (160, 'Устный отчет', 'Оценивание устных отчетов', 2);
insert into edu_LessonSubkind values (170, 'Рабочий учебник', 'Работа с рабочим учебником', 2);
insert into edu_LessonSubkind values (180, 'Выбор типа', 'Выбор типа занятия', 2);
insert into edu_LessonSubkind values (190, 'Практика', 'Начало практики', 2);
insert into PersonalLesson values (201, 201, 4, 137, 1, '1001', 1);
insert into PersonalLesson values (202, 202, 5, 160, 1, '1001', 1);
insert into TrainingProduct_Lesson values (201, 201, 10, 0);
insert into TrainingProduct_Lesson values (202, 202, 10, 0);
insert into PersonalLesson values (203, 203, 6, 170, 1, '1001', 1);
insert into TrainingProduct_Lesson values (203, 203, 10, 0);
insert into PersonalLesson values (204, 204, 7, 180, 1, '1001', 1);
insert into TrainingProduct_Lesson values (204, 204, 10, 0);
insert into PersonalLesson values (205, 205, 8, 170, 1, '1001', 1);
insert into TrainingProduct_Lesson values (205, 205, 10, 0);
insert into PersonalLesson values (206, 206, 9, 190, 1, '1001', 1);
insert into TrainingProduct_Lesson values (206, 206, 10, 0);
-- штудирование (028): продукт штудирования TP 20 и учебный материал модуля TP 30 на занятии штудирования модуля
insert into ctg_TPKind values (2, 'SUMMARY', 'Штудирование', 'Штудирование', 127);
insert into ctg_TPKind values (3, 'MATERIAL', 'Учебный материал', 'Материал', null);
insert into TrainingProduct values (20, 'TP20', 2, 'Алгебра, штудирование', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (30, 'TP30', 3, 'Алгебра, учебник', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into edu_LessonSubkind values (127, 'Штудирование', 'Штудирование учебного модуля', 2);
insert into PersonalLesson values (207, 207, 10, 127, 1, '1001', 1);
insert into TrainingProduct_Lesson values (207, 207, 30, 0);

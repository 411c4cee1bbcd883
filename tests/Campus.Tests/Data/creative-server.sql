-- Серверная редакция: штудирование, реферат-рецензия (028), экзамен, творческая и выпускная работы, курс (029)
-- (CreativeServerTests). Выполняется в dbProgressRegister.mdb профиля (с колонками dbProgressRegister.server.sql), к
-- которому тест присоединил базы рядом под их именами: их таблицы названы dbBELRONOResult.x, dbCatalog.x и т. д.
-- Строки условий оценивания (edu_*) тест затем подписывает, как весь профиль (LicProfile.CreateDb).

-- Подвиды занятий и занятия модуля 1 (сессии тестов - по продукту 10, кроме творческой работы - продукт 50)
insert into edu_LessonSubkind values (127, 'Штудирование', 'Штудирование учебного модуля', 2);
insert into edu_LessonSubkind values (128, 'Реферат-рецензия', 'Реферат-рецензия', 2);
insert into edu_LessonSubkind values (129, 'Экзамен', 'Экзамен с практико-ориентированной частью', 2);
insert into edu_LessonSubkind values (130, 'Творческая работа', 'Творческая работа', 2);
insert into edu_LessonSubkind values (121, 'Выпускная работа', 'Выпускная квалификационная работа', 2);
insert into edu_LessonSubkind values (131, 'Курс', 'Учебный курс', 1);
insert into ctg_TPKind values (40, 'CREATIVE', 'Творческая работа', 'Творческая работа', 130);
insert into ctg_TPKind values (145, 'TKDB', 'ТКДБ', 'ТКДБ', null);
insert into TrainingProduct values (40, 'TP40', 145, 'Линейные уравнения, ТКДБ', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (50, 'TP50', 40, 'Творческая работа по экономике', 'Экономика', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (301, 301, 11, 127, 1, '1001', 1, 10);
insert into PersonalLesson values (302, 302, 12, 128, 1, '1001', 1, 10);
insert into PersonalLesson values (303, 303, 13, 129, 1, '1001', 1, 10);
-- творческая работа - занятие 300, сведения о котором для отчета нормоконтроля дает creative-work.sql
insert into PersonalLesson values (304, 300, 14, 130, 1, '1001', 1, 50);
insert into PersonalLesson values (305, 305, 15, 121, 1, '1001', 1, 50);
insert into PersonalLesson values (306, 306, 16, 131, 1, '1001', 1, 10);
-- материал реферат-рецензии: продукт ТКДБ 40 другого занятия модуля
insert into PersonalLesson values (307, 307, 17, 2, 1, '1001', 1, 40);
insert into TrainingProduct_Lesson values (301, 301, 10, 0);
insert into TrainingProduct_Lesson values (302, 302, 10, 0);
insert into TrainingProduct_Lesson values (303, 303, 10, 0);
insert into TrainingProduct_Lesson values (304, 304, 50, 0);
insert into TrainingProduct_Lesson values (305, 305, 50, 0);
insert into TrainingProduct_Lesson values (306, 306, 10, 0);
insert into TrainingProduct_Lesson values (307, 307, 40, 0);
-- условия оценивания реферат-рецензии, экзамена и курса (условие 1 профиля: хорошо от 70, удовлетворительно от 50 процентов)
insert into edu_TestConditionMap values (3, 128, 1, 1, 1, X'00');
insert into edu_TestConditionMap values (4, 129, 1, 1, 1, X'00');
insert into edu_TestConditionMap values (5, 131, 1, 1, 1, X'00');
insert into cop_DelictType values (1, 'Плагиат', 1);
insert into cop_DelictType values (21, 'Нет нарушений', 1);

-- Каталог: автор продуктов 10 и 40, ресурсы продукта 10 (один недействителен), ресурс ТКДБ продукта 40 (его ссылка - в
-- Resource) и ресурс ТКДБ продукта штудирования 10 - файл, путь к которому задает тест
insert into dbCatalog.Author values (1, 'Петров', 'Петр', 'Петрович');
insert into dbCatalog.AuthorTPMap values (1, 10);
insert into dbCatalog.AuthorTPMap values (1, 40);
insert into dbCatalog.Resource values (1, 10, 'www.algebra.example/tasks', 'Задачник по алгебре', 0);
insert into dbCatalog.Resource values (2, 10, 'http://old.example', 'Устаревший ресурс', 1);
insert into dbCatalog.Resource values (5, 40, 'library.example/linear.pdf', 'Статья о линейных уравнениях', 0);
insert into dbCatalog.Resource_TKDB values (5, 40, 'library.example/linear.pdf', 'Статья о линейных уравнениях', 0);
insert into dbCatalog.Resource_TKDB values (6, 10, 'summary.pdf', 'Образец конспекта', 0);

-- Критерии самооценки, допустимый процент оригинальности, шаблон реферат-рецензии (вид 1), интервалы оценки критерия 101
-- (баллы, не итоговый этап): отлично 80-100, хорошо 60-79, удовлетворительно 40-59, неудовлетворительно 0-39 процентов
insert into dbReviewing.Criteria values (1, 'Профессионализм', 'professionalism', 0.6, 1);
insert into dbReviewing.Criteria values (2, 'Коммуникативность', 'communication', 0.4, 2);
insert into dbProgressDoc.lst_OriginalityPercent values (1, 70);
insert into dbProgressDoc.lst_OriginalityPercent values (40, 75.5);
insert into dbProgressDoc.WorkTemplate (WorkTemplateID, TPKindID, Version, Ready, Template) values (6, 1, 1, 1, null);
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 1, 80, 100);
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 2, 60, 79);
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 3, 40, 59);
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 4, 0, 39);
-- документ шаблона творческой работы (вид 40) для скачивания
update dbProgressDoc.WorkTemplate set Template = X'D0CF11E0A1B11AE1' where WorkTemplateID = 5;

-- Темы: творческой работы учащегося по дисциплине модуля и выпускной работы (расширенная формулировка)
insert into dbDictionary.fa_TermTopic (TermTopicID, Name) values (7, 'Анализ затрат предприятия');
insert into dbBELRONOResult.TermTopicStudent values ('1001', 1, 7, 'Анализ затрат предприятия');
insert into dbBELRONOResult.DiplomTheme values ('1001', 121, 7, 'Анализ затрат промышленного предприятия в условиях кризиса');

-- Признак учащегося: материалы - с сервера CDN признака 7
insert into ContingentC.StdAttribute values (1001, 7);

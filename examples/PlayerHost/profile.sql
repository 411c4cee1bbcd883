-- Пример серверной редакции (examples/PlayerHost): занятия договора 1001 (K-1001, учащийся Иванов, данные
-- tests/Campus.Tests/Data/lic-profile.sql) с плеерами web.config сайта и строки баз сервера. Выполняется в
-- dbProgressRegister.mdb профиля (после dbProgressRegister.server.sql) с базами сервера, присоединенными под их именами.
-- Продукты распакованы заранее: examples/PlayerHost/products/<TPID> ($TMPDIR/ProductTempCatalog), TPID 10 - тест универсального плеера
-- (вопрос с выбором ответа и вопрос с вводом ответа).
insert into edu_LessonSubkind values (150, 'Экспертная оценка', 'Экспертная оценка реферат-рецензий', 2);
insert into edu_LessonSubkind values (160, 'Устный отчет', 'Оценивание устных отчетов', 2);
insert into edu_LessonSubkind values (170, 'Рабочий учебник', 'Работа с рабочим учебником', 2);
insert into edu_LessonSubkind values (180, 'Выбор типа', 'Выбор типа занятия', 2);
insert into edu_LessonSubkind values (190, 'Практика', 'Начало практики', 2);
insert into edu_LessonSubkind values (127, 'Штудирование', 'Штудирование учебного модуля', 2);
insert into edu_LessonSubkind values (128, 'Реферат-рецензия', 'Реферат-рецензия', 2);
insert into edu_LessonSubkind values (130, 'Творческая работа', 'Творческая работа', 2);
insert into edu_LessonSubkind values (131, 'Тест', 'Тестирование в универсальном плеере', 2);
insert into ctg_TPKind values (61, 'REVIEW', 'Рецензирование', 'Рецензирование', 150);
insert into ctg_TPKind values (62, 'SPOKEN', 'Устный отчет', 'Устный отчет', 160);
insert into ctg_TPKind values (63, 'WORKBOOK', 'Рабочий учебник', 'Рабочий учебник', 170);
insert into ctg_TPKind values (64, 'PRACTIC', 'Практика', 'Практика', 190);
insert into ctg_TPKind values (3, 'MATERIAL', 'Учебный материал', 'Материал', null);
insert into ctg_TPKind values (40, 'CREATIVE', 'Творческая работа', 'Творческая работа', 130);
insert into TrainingProduct values (61, 'TP61', 61, 'Алгебра, рецензирование', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (62, 'TP62', 62, 'Алгебра, устный отчет', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (63, 'TP63', 63, 'Алгебра, рабочий учебник', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (64, 'TP64', 64, 'Экономика, практика', 'Экономика', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (30, 'TP30', 3, 'Алгебра, учебник', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (50, 'TP50', 40, 'Творческая работа по экономике', 'Экономика', 'P1', '2026-01-01 00:00:00');
-- занятия (LessonID = PersonalLessonID) и их продукты
insert into PersonalLesson values (401, 401, 11, 150, 1, '1001', 1, 61);
insert into PersonalLesson values (402, 402, 12, 160, 1, '1001', 1, 62);
insert into PersonalLesson values (403, 403, 13, 170, 1, '1001', 1, 63);
insert into PersonalLesson values (404, 404, 14, 180, 1, '1001', 1, 10);
insert into PersonalLesson values (405, 405, 15, 190, 1, '1001', 1, 64);
insert into PersonalLesson values (406, 406, 16, 127, 1, '1001', 1, 30);
insert into PersonalLesson values (407, 407, 17, 128, 1, '1001', 1, 30);
insert into PersonalLesson values (408, 408, 18, 130, 1, '1001', 1, 50);
insert into PersonalLesson values (410, 410, 20, 131, 1, '1001', 1, 10);
insert into TrainingProduct_Lesson values (401, 401, 61, 0);
insert into TrainingProduct_Lesson values (402, 402, 62, 0);
insert into TrainingProduct_Lesson values (403, 403, 63, 0);
insert into TrainingProduct_Lesson values (404, 404, 10, 0);
insert into TrainingProduct_Lesson values (405, 405, 64, 0);
insert into TrainingProduct_Lesson values (406, 406, 30, 0);
insert into TrainingProduct_Lesson values (407, 407, 30, 0);
insert into TrainingProduct_Lesson values (408, 408, 50, 0);
insert into TrainingProduct_Lesson values (410, 410, 10, 0);
-- оценка по завершении (IMarkEvaluator): условия оценивания подвидов с видами их продуктов - условие 1 профиля
insert into edu_TestConditionMap values (3, 150, 61, 1, 1, X'00');
insert into edu_TestConditionMap values (4, 160, 62, 1, 1, X'00');
insert into edu_TestConditionMap values (5, 170, 63, 1, 1, X'00');
insert into edu_TestConditionMap values (6, 180, 1, 1, 1, X'00');
insert into edu_TestConditionMap values (7, 190, 64, 1, 1, X'00');
insert into edu_TestConditionMap values (8, 127, 3, 1, 1, X'00');
insert into edu_TestConditionMap values (9, 128, 3, 1, 1, X'00');
insert into edu_TestConditionMap values (10, 130, 40, 1, 1, X'00');
insert into edu_TestConditionMap values (11, 131, 1, 1, 1, X'00');

-- рецензирование (401): реферат-рецензия учащегося 1002 и своя работа учащегося 1001 (ее он не оценивает)
insert into cop_DelictType values (1, 'Плагиат', 1);
insert into cop_DelictType values (3, 'Несоответствие теме', 1);
insert into cop_DelictType values (21, 'Прочее', 1);
insert into fa_TermTopic values (7, 'Квадратные уравнения');
insert into dbProgressDoc.CreativeWork (CreativeWorkID, StudyContractID, TermTopicID, DiscipName, IsBinaryMark, WorkFile) values ('a1000000-0000-0000-0000-000000000001', 1002, 7, 'Математика', 0,
  cast('<?xml version="1.0"?><w:wordDocument xmlns:w="http://schemas.microsoft.com/office/word/2003/wordml" xmlns:o="urn:schemas-microsoft-com:office:office"><o:DocumentProperties><o:Author>Петров</o:Author><o:Pages>1</o:Pages></o:DocumentProperties><w:body><w:p><w:r><w:t>Реферат</w:t></w:r></w:p></w:body></w:wordDocument>' as blob));
insert into dbProgressDoc.CreativeWork (CreativeWorkID, StudyContractID, TermTopicID, DiscipName, IsBinaryMark) values ('a1000000-0000-0000-0000-000000000002', 1001, 7, 'Математика', 0);
insert into dbProgressDoc.CreativeWorkResource (CreativeWorkID, UrlLink) values ('a1000000-0000-0000-0000-000000000001', 'http://library.example/algebra.pdf');
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 4, 0, 39);
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 3, 40, 59);
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 2, 60, 79);
insert into dbProgressDoc.lst_CriteriaDefinition values (101, 1, 80, 100);
insert into dbReviewing.Criteria values (1, 'Профессионализм', 'professionalism', 0.6, 1);
insert into dbReviewing.Criteria values (2, 'Коммуникативность', 'communication', 0.4, 2);
insert into dbReviewing.Criteria values (3, 'Полезный совет', 'goodAdvice', null, 3);

-- устные отчеты (402): отчет учащегося 1002 и свой отчет учащегося 1001; шкала и критерии оценки
insert into dbReviewing.Work values ('b2000000-0000-0000-0000-000000000001', '/reports/1002.mp3', 'c3000000-0000-0000-0000-000000000001', 0, 0, 1002, 'Математика', 'Решение уравнений', 1);
insert into dbReviewing.Work values ('b2000000-0000-0000-0000-000000000002', '/reports/1001.mp3', 'c3000000-0000-0000-0000-000000000002', 0, 0, 1001, 'Математика', 'Решение уравнений', 1);
insert into dbReviewing.lst_EvaluationMarkKindMap values (1, 4, 0);
insert into dbReviewing.lst_EvaluationMarkKindMap values (1, 3, 40);
insert into dbReviewing.lst_EvaluationMarkKindMap values (1, 1, 80);
insert into dbReviewing.lst_EvaluationCriteria values (1, 'content', 'Содержание', 0.7, 1);
insert into dbReviewing.lst_EvaluationCriteria values (1, 'remark', 'Замечания', null, 2);

-- выбор типа занятия (404): рабочий учебник (403) или тест универсального плеера (410), оба открыты методистом
insert into MultiplePlayerProduct values (1, 404, 10, 403, 63, null);
insert into MultiplePlayerProduct values (2, 404, 10, 410, 10, null);
insert into dbMajor.PersonalLessonAccess values (403, 1);
insert into dbMajor.PersonalLessonAccess values (410, 1);

-- практика (405): событие практики договора с приказом, практика по дисциплине 1 (сезон 3), пользователь учащегося
insert into ContingentC.Event values ('3f2504e0-4f89-11d3-9a0c-0305e82c3301', 119, 55);
insert into dbPractic.ContractPractice (ContractPracticeID, StudyContractID, ModDiscipID, LessonID, PracticeSeasonID, EventGUID)
values (7, 1001, 1, 405, 3, '3f2504e0-4f89-11d3-9a0c-0305e82c3301');
insert into dbPractic.dbInfo values ('basePracticTaskPath', 'App_Data/practic');
insert into ContingentC.[User] values ('u1001', 'ivanov@example.com');
insert into ContingentC.Identification values ('u1001', 'S1');

-- материал реферат-рецензии (407): продукт ТКДБ 40 другого занятия модуля (409) со статьей в каталоге
insert into ctg_TPKind values (145, 'TKDB', 'ТКДБ', 'ТКДБ', null);
insert into TrainingProduct values (40, 'TP40', 145, 'Линейные уравнения, ТКДБ', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (409, 409, 19, 2, 1, '1001', 1, 40);
insert into TrainingProduct_Lesson values (409, 409, 40, 0);
insert into dbCatalog.Author values (1, 'Петров', 'Петр', 'Петрович');
insert into dbCatalog.AuthorTPMap values (1, 10);
insert into dbCatalog.AuthorTPMap values (1, 40);
insert into dbCatalog.Resource values (5, 40, 'library.example/linear.pdf', 'Статья о линейных уравнениях', 0);
insert into dbCatalog.Resource_TKDB values (5, 40, 'library.example/linear.pdf', 'Статья о линейных уравнениях', 0);
insert into dbProgressDoc.lst_OriginalityPercent values (1, 70);

-- штудирование (406): ресурс ТКДБ продукта штудирования - файл учебника, который отдает SummaryHttpModule
-- (summary.aspx?action=getres&tpid=30&sid=<сессия>; путь - от папки сайта)
insert into dbCatalog.Resource_TKDB values (6, 30, 'App_Data/tmp/ProductTempCatalog/30/lecture.pdf', 'Учебник по алгебре', 0);

-- творческая работа (408): тема учащегося по дисциплине модуля (pr_GetCreativeWorkTheme) и та же тема в справочнике
-- dbDictionary, из которого плеер читает запомненную в сессии тему; шаблон работы вида 40 (документ Word 2003 XML:
-- основные данные с версией шаблона и части работы) и пороговый процент оригинальности
insert into dbDictionary.fa_TermTopic values (7, 'Квадратные уравнения');
insert into dbBELRONOResult.TermTopicStudent values ('1001', 1, 7, 'Квадратные уравнения');
insert into dbProgressDoc.WorkTemplate (WorkTemplateID, TPKindID, Version, Ready, Template) values (5, 40, 1, 1,
  cast('<?xml version="1.0"?><?mso-application progid="Word.Document"?><w:wordDocument xmlns:w="http://schemas.microsoft.com/office/word/2003/wordml"><w:styles><w:style w:type="paragraph" w:styleId="Heading1"><w:name w:val="heading 1"/><w:pPr><w:pageBreakBefore/></w:pPr><w:rPr><w:b/></w:rPr></w:style></w:styles><w:body>' ||
  '<w:p><w:r><w:t>Основные данные о работе</w:t></w:r></w:p><w:tbl><w:tr><w:tc><w:p><w:r><w:t>Тема работы</w:t></w:r></w:p></w:tc><w:tc><w:p/></w:tc></w:tr><w:tr><w:tc><w:p><w:r><w:t>Версия шаблона</w:t></w:r></w:p></w:tc><w:tc><w:p><w:r><w:t>1</w:t></w:r></w:p></w:tc></w:tr></w:tbl>' ||
  '<w:p><w:pPr><w:pStyle w:val="Heading1"/></w:pPr><w:r><w:t>Аннотация</w:t></w:r></w:p><w:p><w:pPr><w:pStyle w:val="Heading1"/></w:pPr><w:r><w:t>Введение</w:t></w:r></w:p><w:p><w:pPr><w:pStyle w:val="Heading1"/></w:pPr><w:r><w:t>Основная часть</w:t></w:r></w:p>' ||
  '<w:p><w:pPr><w:pStyle w:val="Heading1"/></w:pPr><w:r><w:t>Заключение</w:t></w:r></w:p><w:p><w:pPr><w:pStyle w:val="Heading1"/></w:pPr><w:r><w:t>Список использованных источников</w:t></w:r></w:p></w:body></w:wordDocument>' as blob));
insert into dbProgressDoc.lst_OriginalityPercent values (40, 75);

-- тест-тренинг (411, TPID 11), тест-тренинг в порядке продукта (412, TPID 12), адаптивный тест (413, TPID 13): вопросы с
-- тремя попытками (продукты вида 1, как тест 10); адаптивному тесту - условие на 4 вопроса (2 первой части и 2 адаптивных)
-- по двум темам продукта 13 (группы верхнего уровня по три вопроса)
insert into edu_LessonSubkind values (201, 'Тест-тренинг', 'Тест-тренинг', 2);
insert into edu_LessonSubkind values (202, 'Тест-тренинг ALG2', 'Тест-тренинг в порядке продукта', 2);
insert into edu_LessonSubkind values (203, 'Адаптивный тест', 'Тест-тренинг с адаптивными вопросами', 2);
insert into TrainingProduct values (11, 'TP11', 1, 'Алгебра, тест-тренинг', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (12, 'TP12', 1, 'Геометрия, тест-тренинг', 'Геометрия', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (13, 'TP13', 1, 'Математика, адаптивный тест', 'Математика', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (411, 411, 21, 201, 1, '1001', 1, 11);
insert into PersonalLesson values (412, 412, 22, 202, 1, '1001', 1, 12);
insert into PersonalLesson values (413, 413, 23, 203, 1, '1001', 1, 13);
insert into TrainingProduct_Lesson values (411, 411, 11, 0);
insert into TrainingProduct_Lesson values (412, 412, 12, 0);
insert into TrainingProduct_Lesson values (413, 413, 13, 0);
insert into edu_TestCondition values (20, 4, 30, X'00');
insert into edu_TestConditionMap values (20, 201, 1, 1, 1, X'00');
insert into edu_TestConditionMap values (21, 202, 1, 1, 1, X'00');
insert into edu_TestConditionMap values (22, 203, 1, 1, 20, X'00');
insert into edu_Evaluation values (20, 20, 4, 0, X'00');
insert into edu_Evaluation values (21, 20, 3, 50, X'00');
insert into edu_Evaluation values (22, 20, 2, 70, X'00');
insert into edu_Evaluation values (23, 20, 1, 90, X'00');

-- экзамен (418, ExamWorkPlayer): сначала служба асессирования (stubs/AssessmentService) ставит оценку практико-
-- ориентированной части, затем три случайных вопроса продукта 18 (четыре вопроса двух тем) - условие 50
insert into edu_LessonSubkind values (208, 'Экзамен', 'Экзамен с практико-ориентированной частью', 2);
insert into TrainingProduct values (18, 'TP18', 1, 'Алгебра, экзамен', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (418, 418, 28, 208, 1, '1001', 1, 18);
insert into TrainingProduct_Lesson values (418, 418, 18, 0);
insert into edu_TestCondition values (50, 3, 30, X'00');
insert into edu_TestConditionMap values (50, 208, 1, 1, 50, X'00');
insert into edu_Evaluation values (50, 50, 4, 0, X'00');
insert into edu_Evaluation values (51, 50, 3, 50, X'00');
insert into edu_Evaluation values (52, 50, 2, 70, X'00');
insert into edu_Evaluation values (53, 50, 1, 90, X'00');

-- все виды вопросов универсального плеера (419): тест products/19 (вид продукта 1, условие 1 подвида 131) - выбор
-- одного и нескольких, ввод, упорядочивание, слайд, логическая схема, ТКК
insert into TrainingProduct values (19, 'TP19', 1, 'Алгебра, виды вопросов', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (419, 419, 29, 131, 1, '1001', 1, 19);
insert into TrainingProduct_Lesson values (419, 419, 19, 0);

-- бланк, задание, вопрос теста Голланда (тип 6) и речевой вопрос универсального плеера (420): тест products/20 (подвид 131)
insert into TrainingProduct values (20, 'TP20', 1, 'Алгебра, бланк и задания', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (420, 420, 30, 131, 1, '1001', 1, 20);
insert into TrainingProduct_Lesson values (420, 420, 20, 0);

-- БЭКП (414, TEPTPlayer: теория, предварительное тестирование, один вариант самостоятельной работы; продукт 14) и
-- медиаплеер (415, MPPlayer: видео, затем его вопросы; продукт 15, видео - через CDNSection CDNPath)
insert into edu_LessonSubkind values (204, 'БЭКП', 'Теория, предварительное тестирование и самостоятельная работа', 2);
insert into edu_LessonSubkind values (205, 'Медиаплеер', 'Видео с вопросами', 2);
insert into ctg_TPKind values (30, 'EPT', 'БЭКП', 'БЭКП', 204);
insert into ctg_TPKind values (31, 'MP', 'Медиаплеер', 'Медиаплеер', 205);
insert into TrainingProduct values (14, 'TP14', 30, 'Квадратные уравнения, БЭКП', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (15, 'TP15', 31, 'Квадратные уравнения, видео', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (414, 414, 24, 204, 1, '1001', 1, 14);
insert into PersonalLesson values (415, 415, 25, 205, 1, '1001', 1, 15);
insert into TrainingProduct_Lesson values (414, 414, 14, 0);
insert into TrainingProduct_Lesson values (415, 415, 15, 0);
insert into edu_TestConditionMap values (32, 204, 30, 1, 1, X'00');
insert into edu_TestConditionMap values (33, 205, 31, 1, 1, X'00');

-- глоссарный тренинг (416) и слайд-лекция (417): подвиды 206 и 207, продукты 16 (пары термин - определение) и 17
-- (слайды со звуком и промежуточным вопросом, итоговое тестирование; слайды и звук - конвертер каталога, вид 2)
insert into edu_LessonSubkind values (206, 'Глоссарный тренинг', 'Тренинг по глоссарию и контрольное тестирование', 2);
insert into edu_LessonSubkind values (207, 'Слайд-лекция', 'Слайд-лекция с вопросами и итоговым тестированием', 2);
insert into ctg_TPKind values (41, 'GLOSSARY', 'Глоссарный тренинг', 'Глоссарий', 206);
insert into ctg_TPKind values (42, 'SLIDELECTION', 'Слайд-лекция', 'Слайд-лекция', 207);
insert into TrainingProduct values (16, 'TP16', 41, 'Математика, глоссарий', 'Математика', 'P1', '2026-01-01 00:00:00');
insert into TrainingProduct values (17, 'TP17', 42, 'Линейные уравнения, слайд-лекция', 'Алгебра', 'P1', '2026-01-01 00:00:00');
insert into PersonalLesson values (416, 416, 26, 206, 1, '1001', 1, 16);
insert into PersonalLesson values (417, 417, 27, 207, 1, '1001', 1, 17);
insert into TrainingProduct_Lesson values (416, 416, 16, 0);
insert into TrainingProduct_Lesson values (417, 417, 17, 0);
insert into edu_TestConditionMap values (40, 206, 41, 1, 1, X'00');
insert into edu_TestConditionMap values (41, 207, 42, 1, 1, X'00');

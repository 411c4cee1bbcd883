-- Рецензирование (023) и оценивание устных отчетов (027) на базах серверной редакции (ReviewServerTests). Выполняется
-- на dbProgressRegister профиля с присоединенными dbProgressDoc, dbReviewing, dbPlanningEvents.
-- Занятия договора 1001 по Математике (модуль 1) с продуктом TPID 10: 301 - оценка реферат-рецензии (150),
-- 302 - оценка реферата (137), 303 - устные отчеты (160).
insert into edu_LessonSubkind values (137, 'Экспертная оценка', 'Студенческая экспертная оценка реферата', 2);
insert into edu_LessonSubkind values (150, 'Экспертная оценка', 'Студенческая экспертная оценка реферат-рецензии', 2);
insert into edu_LessonSubkind values (160, 'Устный отчет', 'Оценивание устных отчетов', 2);
insert into PersonalLesson values (301, 301, 11, 150, 1, '1001', 1);
insert into PersonalLesson values (302, 302, 12, 137, 1, '1001', 1);
insert into PersonalLesson values (303, 303, 13, 160, 1, '1001', 1);
insert into TrainingProduct_Lesson values (301, 301, 10, 0);
insert into TrainingProduct_Lesson values (302, 302, 10, 0);
insert into TrainingProduct_Lesson values (303, 303, 10, 0);
insert into cop_DelictType values (1, 'Плагиат', 1);
insert into cop_DelictType values (3, 'Несоответствие теме', 1);
insert into cop_DelictType values (21, 'Прочее', 1);
insert into cop_DelictType values (40, 'Опоздание', 2);
insert into fa_TermTopic values (7, 'Квадратные уравнения');

-- работа учащегося 1002 (с учебным материалом - ссылкой) и своя работа учащегося 1001, которую он не оценивает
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
-- устный отчет учащегося 1002 и свой отчет учащегося 1001
insert into dbReviewing.Work values ('b2000000-0000-0000-0000-000000000001', '/reports/1002.mp3', 'c3000000-0000-0000-0000-000000000001', 0, 0, 1002, 'Математика', 'Решение уравнений', 1);
insert into dbReviewing.Work values ('b2000000-0000-0000-0000-000000000002', '/reports/1001.mp3', 'c3000000-0000-0000-0000-000000000002', 0, 0, 1001, 'Математика', 'Решение уравнений', 1);
insert into dbReviewing.lst_EvaluationMarkKindMap values (1, 4, 0);
insert into dbReviewing.lst_EvaluationMarkKindMap values (1, 3, 40);
insert into dbReviewing.lst_EvaluationMarkKindMap values (1, 1, 80);
insert into dbReviewing.lst_EvaluationCriteria values (1, 'content', 'Содержание', 0.7, 1);
insert into dbReviewing.lst_EvaluationCriteria values (1, 'remark', 'Замечания', null, 2);
-- оценка просроченной рецензии (IMarkEvaluator): условия оценивания подвида 137 - условия тестов профиля
insert into edu_TestConditionMap values (3, 137, 1, 1, 1, X'00');

-- Шаблон творческой работы для нормоконтроля (CheckRequirementsTests) и сведения для отчета о проверке.
-- Выполняется в dbProgressDoc.mdb (схема dbProgressDoc.sql), к которому тест присоединил dbDictionary.mdb и
-- dbExtraction.mdb под их именами (attach database ... as dbDictionary): их таблицы названы dbDictionary.x, dbExtraction.x.
-- Документ Data/creative-work.xml отвечает всем требованиям шаблона.

-- Шрифты (значение требования вида 1 - FontID)
insert into lst_Font (FontID, FontName) values (1, 'Times New Roman');
insert into lst_Font (FontID, FontName) values (2, 'Arial');
-- Глава основной части: требование к числу глав (вид параметра 11) стоит у части-главы, родитель которой - основная часть
insert into lst_DocpartKind (DocpartKindID, DocpartKindName) values (10, 'Глава');

-- Шаблон вида работы 40, версия 1 (действующая: единственная готовая)
insert into WorkTemplate (WorkTemplateID, TPKindID, Version, Ready, Template, SetNumberID, ActionDateOfPreviousVersion)
values (5, 40, 1, 1, null, null, null);

-- Части: документ и его части по порядку (Number - место среди частей того же родителя), глава в основной части
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (50, 5, null, 1, 1);
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (51, 5, 50, 11, 1);
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (52, 5, 50, 2, 2);
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (53, 5, 50, 4, 3);
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (54, 5, 50, 5, 4);
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (55, 5, 54, 10, 1);
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (56, 5, 50, 6, 5);
insert into DocPart (DocPartID, WorkTemplateID, ParentDocPartID, DocpartKindID, Number) values (57, 5, 50, 8, 6);

-- Требования. К документу: шрифт (FontID), размер шрифта (пт), межстрочный интервал, поля (см), абзацный отступ (см),
-- страницы (мин;макс). Число частей каждого вида (11) - у самой части; число глав - у главы; объем введения и основной
-- части (9). Размер шрифта заключения (часть 6, параметр 2) не проверяет ни один валидатор: он выводится как задан.
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (501, 50, 1, '1', 'Шрифт основного текста', 1, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (502, 50, 2, '14', 'Размер шрифта основного текста', 2, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (503, 50, 3, '1.5', 'Межстрочный интервал', 3, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (504, 50, 4, '2', 'Верхнее поле, см', 4, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (505, 50, 5, '2', 'Нижнее поле, см', 5, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (506, 50, 6, '3', 'Левое поле, см', 6, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (507, 50, 7, '1.5', 'Правое поле, см', 7, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (508, 50, 8, '1.25', 'Абзацный отступ, см', 8, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (509, 50, 9, '5;40', 'Количество страниц работы', 9, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (510, 52, 11, '1;1', 'Количество аннотаций', 10, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (511, 53, 11, '1;1', 'Количество введений', 11, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (512, 53, 9, '1;3', 'Объем введения, страниц', 12, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (513, 55, 11, '2;5', 'Количество глав основной части', 13, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (514, 54, 9, '1;30', 'Объем основной части, страниц', 14, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (515, 56, 11, '1;1', 'Количество заключений', 15, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (516, 56, 2, '12', 'Размер шрифта заключения', 16, 1);
insert into DocRequirement (DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, DocRequirementPosition, IsVisible)
values (517, 57, 11, '1;1', 'Количество списков источников', 17, 1);

-- Сведения для отчета (rsData.qExtraInfo): занятие 300 (творческая работа) модуля дисциплины, договор учащегося 1001
insert into vwStudyContract (StudyContractID, Student, FilialID, StudyGroup, ContractNumber)
values (1001, 'Иванов Иван Иванович', 2, 'ЭК-21', 'K-1001');
insert into dbDictionary.edu_LessonSubkind (LessonSubkindID, FName) values (4, 'Творческая работа');
insert into dbDictionary.edu_ModDiscip (ModDiscipID, Name) values (1, 'Экономика организации');
insert into dbDictionary.edu_ModDiscipVersion (ModDiscipVersionID, ModDiscipID) values (10, 1);
insert into dbDictionary.edu_Module (ModuleID, ModDiscipVersionID) values (20, 10);
insert into dbDictionary.ec_Filial (FilialID, Name) values (2, 'Филиал в г. Энске');
insert into dbExtraction.DistribModule (DistribModuleID, ModuleID) values (30, 20);
insert into dbExtraction.Lesson (LessonID, LessonSubkindID, DistribModuleID) values (300, 4, 30);

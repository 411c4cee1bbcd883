-- Пример каталога конвертера (после 015_…/Data/catalog.sql): дисциплина, ее темы и по продукту каждого вида
-- из PipeLineSection конвертера (projects/Campus.Catalog.Converter/App.config; TPKindID - номер конвейера).
insert into Discip (DiscipID, Code, Name) values (1, 'MAT', 'Математика');
insert into DiscipTheme (DiscipThemeID, DiscipID, Name) values (11, 1, 'Алгебра'), (12, 1, 'Геометрия');
insert into TrainingProduct (TPID, TPCode, TPKindID, TPName, TPNameNII, DiscipID) values
    (101, 'TP101', 1, 'Тест по математике', 'MAT-T1', 1),
    (102, 'TP102', 2, 'Слайд-лекция 2', 'Lection2', 1),
    (103, 'TP103', 3, 'Слайд-лекция 7 (старый продукт)', 'Lection7', 1),
    (104, 'TP104', 4, 'Рабочий учебник', 'MAT-W4', 1),
    (105, 'TP105', 5, 'Логические схемы', null, 1),
    (106, 'TP106', 6, 'Курс по темам', 'MAT-C6', 1),
    (107, 'TP107', 7, 'Экзамен (старый формат)', 'MAT-E7', 1),
    (108, 'TP108', 8, 'Тест-тренинг (старый формат)', 'MAT-T8', 1),
    (109, 'TP109', 9, 'Глоссарный тренинг (старый формат)', 'MAT-G9', 1),
    (110, 'TP110', 10, 'Курс в старый шаблон', 'MAT-C10', 1);

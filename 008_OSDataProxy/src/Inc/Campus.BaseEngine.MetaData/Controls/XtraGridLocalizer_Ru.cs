/*
 * Supplies Russian text for the DevExpress grid: column and footer menus, the filter popup and
 * custom filter dialog, the group panel, the print designer and the filter builder. Each handled
 * GridStringId maps to a fixed string, and every other id is passed to the base GridLocalizer. An
 * instance becomes active through Localisation.Init_Ru.
 */
using DevExpress.XtraGrid.Localization;

namespace DevExpress.XtraGrid.Localization
{
    public class GridLocalizer_Ru : GridLocalizer
    {
        public override string GetLocalizedString(GridStringId id)
        {
            switch (id)
            {
                // The single placeholder {0} takes the file name.
                case GridStringId.FileIsNotFound:
                    return "Файл {0} не найден";
                // Starts with a space and matches the tree list's InvalidNodeExceptionText.
                case GridStringId.ColumnViewExceptionMessage:
                    return " Изменить значение ?";
                case GridStringId.CustomizationCaption:
                    return "Настройка";
                // Titles of the column and band lists in the customization window.
                case GridStringId.CustomizationColumns:
                    return "Колонки";
                case GridStringId.CustomizationBands:
                    return "Полосы";
                // Parenthesized captions for the filter popup's built-in entries.
                case GridStringId.PopupFilterAll:
                    return "(Все)";
                case GridStringId.PopupFilterCustom:
                    return "(Вручную)";
                // Blank and non-blank entries of the filter popup, matching the
                // CustomFilterDialogConditionBlanks pair below.
                case GridStringId.PopupFilterBlanks:
                    return "(Пустые)";
                case GridStringId.PopupFilterNonBlanks:
                    return "(Не пустые)";
                case GridStringId.CustomFilterDialogFormCaption:
                    return "Ручной автофильтр";
                case GridStringId.CustomFilterDialogCaption:
                    return "Показ строк, где:";
                // Access keys are "И" for And, "Л" for Or, "О" for OK and "т" for Cancel; marking
                // different letters keeps each key unique within the dialog.
                case GridStringId.CustomFilterDialogRadioAnd:
                    return "&И";
                case GridStringId.CustomFilterDialogRadioOr:
                    return "И&ЛИ";
                case GridStringId.CustomFilterDialogOkButton:
                    return "&Ок";
                case GridStringId.CustomFilterDialogCancelButton:
                    return "О&тмена";
                case GridStringId.CustomFilterDialog2FieldCheck:
                    return "Поле";
                case GridStringId.CustomFilterDialogConditionEQU:
                    return "равно";
                case GridStringId.CustomFilterDialogConditionNEQ:
                    return "не равно";
                case GridStringId.CustomFilterDialogConditionGT:
                    return "больше";
                case GridStringId.CustomFilterDialogConditionGTE:
                    return "больше или равно";
                case GridStringId.CustomFilterDialogConditionLT:
                    return "меньше";
                case GridStringId.CustomFilterDialogConditionLTE:
                    return "меньше или равно";
                case GridStringId.CustomFilterDialogConditionBlanks:
                    return "пустые";
                case GridStringId.CustomFilterDialogConditionNonBlanks:
                    return "не пустые";
                case GridStringId.CustomFilterDialogConditionLike:
                    return "подобно";
                case GridStringId.CustomFilterDialogConditionNotLike:
                    return "не подобно";
                // Footer menu captions use full words here, while the tree list uses the short
                // "Мин", "Макс" and "Кол-во".
                case GridStringId.MenuFooterSum:
                    return "Сумма";
                case GridStringId.MenuFooterMin:
                    return "Минимум";
                case GridStringId.MenuFooterMax:
                    return "Максимум";
                case GridStringId.MenuFooterCount:
                    return "Количество";
                case GridStringId.MenuFooterAverage:
                    return "Среднее";
                case GridStringId.MenuFooterNone:
                    return "Ничего";
                // Same "#.##" rule as in the tree list, with at most two decimals and no forced
                // zeros: an average of 2/3 shows "Среднее=.67" and a sum of 0 shows "Сумма=".
                case GridStringId.MenuFooterSumFormat:
                    return "Сумма={0:#.##}";
                case GridStringId.MenuFooterMinFormat:
                    return "Минимум={0}";
                case GridStringId.MenuFooterMaxFormat:
                    return "Максимум={0}";
                // Unlike the tree list, the grid's count keeps a caption, so 5 rows give
                // "Количество=5".
                case GridStringId.MenuFooterCountFormat:
                    return "Количество={0}";
                case GridStringId.MenuFooterAverageFormat:
                    return "Среднее={0:#.##}";
                case GridStringId.MenuColumnSortAscending:
                    return "По возрастанию";
                case GridStringId.MenuColumnSortDescending:
                    return "По убыванию";
                case GridStringId.MenuColumnGroup:
                    return "Группировка по полю";
                case GridStringId.MenuColumnUnGroup:
                    return "Разгруппировать";
                case GridStringId.MenuColumnColumnCustomization:
                    return "Настройка колонок";
                case GridStringId.MenuColumnBestFit:
                    return "Автоподбор ширины";
                case GridStringId.MenuColumnFilter:
                    return "Можно фильтровать";
                case GridStringId.MenuColumnClearFilter:
                    return "Очистить фильтр";
                case GridStringId.MenuColumnBestFitAllColumns:
                    return "Автоподбор ширины (всех колонок)";
                // Group panel menu entries that expand every group, collapse every group and
                // remove all grouping.
                case GridStringId.MenuGroupPanelFullExpand:
                    return "Всё показать";
                case GridStringId.MenuGroupPanelFullCollapse:
                    return "Всё скрыть";
                case GridStringId.MenuGroupPanelClearGrouping:
                    return "Очистить группировку";
                case GridStringId.MenuColumnGroupBox:
                    return "Панель группировки";
                // One print designer caption for each view kind: banded, table and card.
                case GridStringId.PrintDesignerBandedView:
                    return "Дизайнер отчёта (Полосы)";
                case GridStringId.PrintDesignerGridView:
                    return "Дизайнер отчёта (Таблица)";
                case GridStringId.PrintDesignerCardView:
                    return "Дизайнер отчёта (Карточки)";
                case GridStringId.PrintDesignerBandHeader:
                    return "Заголовок полосы";
                // Shown in the empty group panel as an instruction to drag a column header there
                // to group by it.
                case GridStringId.GridGroupPanelText:
                    return "Перетащите заголовок колонки для группировки по ней";
                case GridStringId.MenuColumnClearSorting:
                    return "Сбросить сортировку";
                case GridStringId.MenuColumnFilterEditor:
                    return "Редактировать фильтр";
                // Buttons and caption of the filter builder dialog.
                case GridStringId.FilterBuilderOkButton:
                    return "Сохранит";
                case GridStringId.FilterBuilderCancelButton:
                    return "Отменить";
                case GridStringId.FilterBuilderApplyButton:
                    return "Применить";
                case GridStringId.FilterBuilderCaption:
                    return "Параметры фильтра";
                default:
                    return base.GetLocalizedString(id);// return the default localized string.
            }
        }
    }
}

/*
 * Supplies Russian captions for the DevExpress tree list by overriding the lookup that the tree
 * list calls with a string id. Localisation.Init_Ru installs an instance as the active tree list
 * localizer. Each id handled here gets a fixed Russian text, and any other id falls back to the
 * text of the base TreeListLocalizer.
 */
using DevExpress.XtraTreeList.Localization;

namespace DevExpress.XtraTreeList.Localization
{
    public sealed class XtraTreeListLocalizer_Ru : TreeListLocalizer
    {
        public override string GetLocalizedString(TreeListStringId id)
        {
            switch (id)
            {
                case TreeListStringId.MenuFooterSum:
                    return "Сумма";
                case TreeListStringId.MenuFooterMin:
                    return "Мин";
                case TreeListStringId.MenuFooterMax:
                    return "Макс";
                case TreeListStringId.MenuFooterCount:
                    return "Кол-во";
                case TreeListStringId.MenuFooterAverage:
                    return "Среднее";
                case TreeListStringId.MenuFooterNone:
                    return "Пусто";
                case TreeListStringId.MenuFooterAllNodes:
                    return "Все узлы";
                // The "#.##" custom format keeps at most two fractional digits and adds no zeros
                // of its own. So 3.456 shows as "Сумма=3.46", 0.5 as "Сумма=.5" and 0 as "Сумма=".
                case TreeListStringId.MenuFooterSumFormat:
                    return "Сумма={0:#.##}";
                case TreeListStringId.MenuFooterMinFormat:
                    return "Мин={0}";
                case TreeListStringId.MenuFooterMaxFormat:
                    return "Макс={0}";
                // Unlike the other footer formats, the count is shown as the bare number with no
                // caption.
                case TreeListStringId.MenuFooterCountFormat:
                    return "{0}";
                case TreeListStringId.MenuFooterAverageFormat:
                    return "Среднее={0:#.##}";
                case TreeListStringId.MenuColumnSortAscending:
                    return "По возрастанию";
                case TreeListStringId.MenuColumnSortDescending:
                    return "По убыванию";
                case TreeListStringId.MenuColumnColumnCustomization:
                    return "Настройка колонок";
                case TreeListStringId.MenuColumnBestFit:
                    return "Автоподбор ширины";
                case TreeListStringId.MenuColumnBestFitAllColumns:
                    return "Автоподбор ширины (всех колонок)";
                case TreeListStringId.ColumnCustomizationText:
                    return "Настройка";
                case TreeListStringId.PrintDesignerHeader:
                    return "Дизайнер отчёта";
                // The text starts with a space, and the grid localizer returns the same string for
                // ColumnViewExceptionMessage.
                case TreeListStringId.InvalidNodeExceptionText:
                    return " Изменить значение ?";
                case TreeListStringId.MultiSelectMethodNotSupported:
                    return "Метод не будет работать при отключенном OptionsBehavior.MultiSelect";
                // Any id not listed above keeps the text of the base TreeListLocalizer.
                default:
                    return base.GetLocalizedString(id);
            }
        }
    }
}

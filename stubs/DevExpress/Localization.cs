// Stand-in for the localizers of DevExpress XtraGrid and XtraTreeList (GridLocalizer, TreeListLocalizer and their
// string ids; the editors' Localizer is in XtraEditors.cs). Active is the localizer in use; the base one answers
// with the text's name. Only the ids that 008's Russian localizers name.
namespace DevExpress.XtraGrid.Localization
{
    public enum GridStringId
    {
        FileIsNotFound, ColumnViewExceptionMessage, CustomizationCaption, CustomizationColumns, CustomizationBands,
        PopupFilterAll, PopupFilterCustom, PopupFilterBlanks, PopupFilterNonBlanks, CustomFilterDialogFormCaption,
        CustomFilterDialogCaption, CustomFilterDialogRadioAnd, CustomFilterDialogRadioOr, CustomFilterDialogOkButton,
        CustomFilterDialogCancelButton, CustomFilterDialog2FieldCheck, CustomFilterDialogConditionEQU,
        CustomFilterDialogConditionNEQ, CustomFilterDialogConditionGT, CustomFilterDialogConditionGTE,
        CustomFilterDialogConditionLT, CustomFilterDialogConditionLTE, CustomFilterDialogConditionBlanks,
        CustomFilterDialogConditionNonBlanks, CustomFilterDialogConditionLike, CustomFilterDialogConditionNotLike,
        MenuFooterSum, MenuFooterMin, MenuFooterMax, MenuFooterCount, MenuFooterAverage, MenuFooterNone,
        MenuFooterSumFormat, MenuFooterMinFormat, MenuFooterMaxFormat, MenuFooterCountFormat, MenuFooterAverageFormat,
        MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnGroup, MenuColumnUnGroup,
        MenuColumnColumnCustomization, MenuColumnBestFit, MenuColumnFilter, MenuColumnClearFilter,
        MenuColumnBestFitAllColumns, MenuGroupPanelFullExpand, MenuGroupPanelFullCollapse, MenuGroupPanelClearGrouping,
        MenuColumnGroupBox, PrintDesignerBandedView, PrintDesignerGridView, PrintDesignerCardView, PrintDesignerBandHeader,
        GridGroupPanelText, MenuColumnClearSorting, MenuColumnFilterEditor, FilterBuilderOkButton,
        FilterBuilderCancelButton, FilterBuilderApplyButton, FilterBuilderCaption
    }

    public class GridLocalizer
    {
        private static GridLocalizer active = new GridLocalizer();

        public static GridLocalizer Active
        {
            get { return active; }
            set { active = value ?? new GridLocalizer(); }
        }

        public virtual string GetLocalizedString(GridStringId id)
        {
            return id.ToString();
        }
    }
}

namespace DevExpress.XtraTreeList.Localization
{
    public enum TreeListStringId
    {
        MenuFooterSum, MenuFooterMin, MenuFooterMax, MenuFooterCount, MenuFooterAverage, MenuFooterNone,
        MenuFooterAllNodes, MenuFooterSumFormat, MenuFooterMinFormat, MenuFooterMaxFormat, MenuFooterCountFormat,
        MenuFooterAverageFormat, MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnColumnCustomization,
        MenuColumnBestFit, MenuColumnBestFitAllColumns, ColumnCustomizationText, PrintDesignerHeader,
        InvalidNodeExceptionText, MultiSelectMethodNotSupported
    }

    public class TreeListLocalizer
    {
        private static TreeListLocalizer active = new TreeListLocalizer();

        public static TreeListLocalizer Active
        {
            get { return active; }
            set { active = value ?? new TreeListLocalizer(); }
        }

        public virtual string GetLocalizedString(TreeListStringId id)
        {
            return id.ToString();
        }
    }
}

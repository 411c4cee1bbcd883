/*
 * Installs Russian localizers for the DevExpress tree list, grid and editors by replacing their
 * process-wide Active instances. Text requested after this call comes from those classes.
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Localization;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraEditors.Controls;
using Campus.BaseEngine.MetaData.Controls;

namespace DevExpress
{
    public sealed class Localisation
    {
        public static void Init_Ru()
        {
            TreeListLocalizer.Active = new XtraTreeListLocalizer_Ru();
            GridLocalizer.Active = new GridLocalizer_Ru();
            Localizer.Active = new Localizer_Ru();
        }
    }
}

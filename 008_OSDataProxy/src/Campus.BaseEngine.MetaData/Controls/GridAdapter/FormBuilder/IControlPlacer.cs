/*
 * Contract for placing a created control into a parent control according to its attribute view.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using Campus.BaseEngine.MetaData.Data;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder
{
    public interface IControlPlacer
    {
        void PlaceControl(Control control, Control ParentControl, NorlavexMetaData.TAttributeView attributeView);
    }
}

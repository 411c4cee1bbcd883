/*
 * Contract for creating an editor control from an attribute view and for loading a property table
 * into an object.
 */
using System.Collections;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using Campus.BaseEngine.MetaData.Data;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder
{
    public interface IControlFactory
    {
        Control CreateControl(NorlavexMetaData.TAttributeView attrView);
        void LoadObjectProperties(object Data, Hashtable Properties);
    }
}

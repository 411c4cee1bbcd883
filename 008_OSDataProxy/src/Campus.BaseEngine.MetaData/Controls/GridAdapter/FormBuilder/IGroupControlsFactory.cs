/*
 * Stateful factory of group containers. TChildDataControlsBuilder calls Reset, then AddGroup and
 * GetControlForGroupName for each group, then ControlBuildingFinished, and then Reset again.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder
{
    public interface IGroupControlsFactory
    {
        void BuildControls(Control parentControl, string[] GroupsNames);

        Control GetControlForGroupName(string GroupName);

        void Reset();

        void AddGroup(Control ParentControl, string GroupName);

        void ControlBuildingFinished();
    }
}

/*
 * Sets the visibility and the enabled state of a WinForms control tree from per-row access rules
 * supplied by a data access service. The first overload asks the service once for row-level view
 * and edit rights and passes them to the second overload. The second overload walks the tree
 * recursively, so those rights are computed only once for the whole walk. It changes only controls
 * whose Name equals a column of the row's table; all other controls are just descended into.
 */
using System;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using System.Windows.Forms;
using System.Data;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.DataAccess;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    public class TControlAccessHelper
    {
        #region Public methods

        /// <summary>
        /// Requires the control, the row, the service and the entity view; the configurator manager
        /// may be null.
        /// </summary>
        public static void ProcessControlsAccess(Control ParentControl, DataRow DataItem, IDataAccessService AccessService, TEntityView entityView, IControlConfiguratorManager controlConfiguratorManager)
        {
            ParamMissedException.CheckParam(ParentControl, "ParentControl");
            ParamMissedException.CheckParam(DataItem, "dataRow");
            ParamMissedException.CheckParam(AccessService, "AccessService");
            ParamMissedException.CheckParam(entityView, "entityView");
            ProcessControlsAccess(ParentControl, DataItem, AccessService, entityView,
                AccessService.DoAllowDataItemAction(entityView.Entity, DataItem, EDataItemAction.View),
                AccessService.DoAllowDataItemAction(entityView.Entity, DataItem, EDataItemAction.Edit), controlConfiguratorManager);
        }

        public static void ProcessControlsAccess(Control ParentControl, DataRow DataItem, IDataAccessService AccessService, TEntityView entityView, EExtendedBool AllowView, EExtendedBool AllowEdit, IControlConfiguratorManager controlConfiguratorManager)
        {
            ParamMissedException.CheckParam(ParentControl, "ParentControl");
            ParamMissedException.CheckParam(DataItem, "dataRow");
            ParamMissedException.CheckParam(AccessService, "AccessService");
            ParamMissedException.CheckParam(entityView, "entityView");
           
            // Matching is by exact column name only; the code does not check whether the control
            // is bound to that column.
            if (DataItem.Table.Columns.Contains(ParentControl.Name)) // это контрол для атрибута, смотреть запрет
            {
                EExtendedBool attributeAccess = AllowView & AccessService.DoAllowDataItemAttributeAction(entityView.Entity, entityView.Entity.GetAttributeByAppName(ParentControl.Name), DataItem, EDataItemAttributeAction.View);
                // An Unknown result leaves the control's current Visible value untouched.
                if (attributeAccess != EExtendedBool.Unknown)
                {
                    ParentControl.Visible = (attributeAccess == EExtendedBool.True);
                }

                bool IsAllowEdit = entityView.IsAllowEdit;
                // New rows, whether added to a table or not yet attached, are checked against the
                // view's add right instead of its edit right.
                if (DataItem.RowState == DataRowState.Added || DataItem.RowState == DataRowState.Detached)
                {
                    IsAllowEdit = entityView.IsAllowAdd;
                }
                // The seed is False when the view forbids editing (or adding, for new rows) and
                // Unknown otherwise. It is combined with the row-level and attribute-level edit
                // rights.
                EExtendedBool editAccess = ((IsAllowEdit ? EExtendedBool.Unknown : EExtendedBool.False)) & AllowEdit & AccessService.DoAllowDataItemAttributeAction(entityView.Entity, entityView.Entity.GetAttributeByAppName(ParentControl.Name), DataItem, EDataItemAttributeAction.Edit);
                // Enabling goes through the manager so a registered configurator can apply it;
                // with a null manager only visibility is set.
                if (editAccess != EExtendedBool.Unknown && controlConfiguratorManager != null)
                {
                    controlConfiguratorManager.SetEnabled(ParentControl, (editAccess == EExtendedBool.True));
                }
            }

            // Children are visited even when the parent matched no column, so controls nested in
            // containers are reached.
            foreach (Control control in ParentControl.Controls)
            {
                ProcessControlsAccess(control, DataItem, AccessService, entityView, AllowView, AllowEdit, controlConfiguratorManager);
            }
        } 
        #endregion
    }
}

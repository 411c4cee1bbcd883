/*
 * Builds the child-data tabs of an entity view. For each visible list-type foreign key it adds a
 * group through a group factory picked by the parent control's type. It then creates a child data
 * control in the work item, docks it in that group and has the grid builder lay out its grid from
 * the key's child view. Group factories must be registered for the exact parent control type
 * before building, and custom child control types can be registered per foreign key. Both maps
 * live on the builder instance and are read on every build.
 */
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls.ChildDataControls;
using Campus.BaseEngine.MetaData.Controls.GridAdapter;
using Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.Utils;
using Microsoft.Practices.CompositeUI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Campus.BaseEngine.MetaData.Controls
{
    /// <summary>
    /// Contract for the builder; the second BuildControls resolves an entity view by name and then
    /// behaves like the first.
    /// </summary>
    public interface IChildDataControlsBuilder
    {
        void RegisterGroupBuilder(Type ControlType, IGroupControlsFactory factory);

        Control[] BuildControls(WorkItem workItem, Control ParentControl
            , NorlavexMetaData.TEntityView entityView
            , IDataSourceResolver dataSourceResolver);

        Control[] BuildControls(WorkItem workItem, Control ParentControl
            , IDataSourceResolver dataSourceResolver
            , string EntityName, string EntityViewName, bool DoUseDefaultView);
    }

    public class TChildDataControlsBuilder : IChildDataControlsBuilder
    {
        /// <summary>
        /// Metadata used only to look entities up by application name.
        /// </summary>
        NorlavexMetaData dsMetaData;
        /// <summary>
        /// Lays out the grid of each child data control.
        /// </summary>
        IGridBuilderManager gridBuilder;

        public TChildDataControlsBuilder(NorlavexMetaData dsMetaData, IGridBuilderManager gridBuilder)
        {
            this.dsMetaData = dsMetaData;
            this.gridBuilder = gridBuilder;
        }

        /// <summary>
        /// Group factories keyed by exact parent control type; a later registration for the same
        /// type replaces the earlier one.
        /// </summary>
        Dictionary<Type, IGroupControlsFactory> GroupBuilders = new Dictionary<Type, IGroupControlsFactory>();

        public void RegisterGroupBuilder(Type ControlType, IGroupControlsFactory factory)
        {
            ParamMissedException.CheckParam(ControlType, "ControlType");
            ParamMissedException.CheckParam(factory, "factory");

            if (GroupBuilders.ContainsKey(ControlType))
                GroupBuilders[ControlType] = factory;
            else
                GroupBuilders.Add(ControlType, factory);
        }

        /// <summary>
        /// Looks up by exact type only, so a parent control derived from a registered type still
        /// fails with GroupControlsBuilderNotFound.
        /// </summary>
        private IGroupControlsFactory GetGroupBuilder(Type ControlType)
        {
            if (!GroupBuilders.ContainsKey(ControlType))
                throw new TracedException(rsErrors.GroupControlsBuilderNotFound, ControlType);

            return GroupBuilders[ControlType];
        }

        /// <summary>
        /// Foreign keys whose child control is not the default ucChildDataDevExGrid; this map is
        /// filled by RegisterCustomListControl.
        /// </summary>
        Dictionary<NorlavexMetaData.TForeignKey, Type> ForeignKeyTypeMap = new Dictionary<NorlavexMetaData.TForeignKey, Type>();

        public Control[] BuildControls(WorkItem workItem, Control ParentControl
            , NorlavexMetaData.TEntityView entityView
            , IDataSourceResolver dataSourceResolver
        )
        {
            ParamMissedException.CheckParam(ParentControl, "ParentControl");
            ParamMissedException.CheckParam(entityView, "entityView");

            //Добавим управляющие контролы для групп
            var builder = GetGroupBuilder(ParentControl.GetType());

            // The factory keeps group state between AddGroup and GetControlForGroupName, so builds
            // that share it are serialized. Reset runs both before the build and in the finally
            // after it, whether the build returns or throws.
            lock (builder)
            {
                builder.Reset();
                try
                {
                    // Capacity is the count of all ordered keys; the result can be shorter because
                    // keys are filtered below.
                    List<Control> Result = new List<Control>(entityView.GetForeignKeysOrdered().Length);

                    foreach (NorlavexMetaData.TForeignKey fk in entityView.GetForeignKeysOrdered())
                    {
                        // Only ListObject keys get a tab, and an unset TabHidden counts as
                        // visible. A key with TabHidden unset or false is built; one with
                        // TabHidden true is skipped.
                        if (fk.KeyProperty.KeyPropertyType == NorlavexMetaData.EKeyPropertyType.ListObject
                            && (fk.IsIsTabHiddenNull() || !fk.IsTabHidden))
                        {
                            builder.AddGroup(ParentControl, fk.KeyCaption);

                            IChildDataControl childDataControl = null;

                            // A type registered for the key must implement IChildDataControl and
                            // derive from Control, or the casts here and below throw
                            // InvalidCastException.
                            if (!ForeignKeyTypeMap.ContainsKey(fk))
                                childDataControl = workItem.Items.AddNew<ucChildDataDevExGrid>();
                            else
                                childDataControl = (IChildDataControl)workItem.Items.AddNew(ForeignKeyTypeMap[fk]);

                            childDataControl.ForeignKey = fk;

                            // The group is found by KeyCaption, the same caption passed to
                            // AddGroup just above.
                            builder.GetControlForGroupName(fk.KeyCaption).Controls.Add((Control)childDataControl);

                            // Child grids are always built editable from the key's child view; a
                            // null dataSourceResolver is rejected here by BuildGrid's parameter
                            // check.
                            gridBuilder.BuildGrid(childDataControl.DataGrid, dataSourceResolver, EGridWorkMode.Editable, fk.GetChildView());

                            ((Control)childDataControl).Dock = DockStyle.Fill;

                            Result.Add((Control)childDataControl);
                        }
                    }

                    // Called only when every key was built without an exception; on failure only
                    // the Reset in the finally runs.
                    builder.ControlBuildingFinished();
                    return Result.ToArray();
                }
                finally
                {
                    builder.Reset();
                }
            }

        }

        /// <summary>
        /// workItem and dataSourceResolver are not checked here; they reach the overload above
        /// unchanged.
        /// </summary>
        public Control[] BuildControls(WorkItem workItem, Control ParentControl
            , IDataSourceResolver dataSourceResolver
            , string EntityName, string EntityViewName, bool DoUseDefaultView
        )
        {
            ParamMissedException.CheckParam(ParentControl, "ParentControl");
            ParamMissedException.CheckNotEmptyString(EntityName, "EntityName");
            ParamMissedException.CheckNotEmptyString(EntityViewName, "EntityViewName");

            NorlavexMetaData.TEntityRow entity = dsMetaData.Entity.getByAppName(EntityName);
            if (entity == null)
                throw new TracedException(rsErrors.EntityNotFound, EntityName);

            // With DoUseDefaultView true, a missing named view is replaced by the entity's default
            // view; with false, it throws EntityViewNotFound.
            NorlavexMetaData.TEntityView entityView = entity.GetView(EntityViewName);
            if (entityView == null)
            {
                if (DoUseDefaultView)
                {
                    entityView = entity.GetDefaultView();
                }
                else
                {
                    throw new TracedException(rsErrors.EntityViewNotFound, EntityName, EntityViewName);
                }
            }

            // This is still null only when the fallback was allowed and the entity also has no
            // default view.
            if (entityView == null)
            {
                throw new TracedException(rsErrors.EntityViewOrDefaultNotFound, EntityName, EntityViewName);
            }

            return BuildControls(workItem, ParentControl, entityView, dataSourceResolver);

        }

        /// <summary>
        /// Maps a foreign key to the child control type BuildControls creates for it, and
        /// registering again for the same key replaces the type. This method is not on
        /// IChildDataControlsBuilder, so callers need the concrete class.
        /// </summary>
        public void RegisterCustomListControl(NorlavexMetaData.TForeignKey foreignKey, Type ChildControlType)
        {
            ParamMissedException.CheckParam(foreignKey, "foreignKey");
            ParamMissedException.CheckParam(ChildControlType, "ChildControlType");

            if (!ForeignKeyTypeMap.ContainsKey(foreignKey))
                ForeignKeyTypeMap.Add(foreignKey, ChildControlType);
            else
                ForeignKeyTypeMap[foreignKey] = ChildControlType;
        }
    }
}

/*
 * Keeps a map from exact control type to a configurator and routes configuration and enabling
 * calls through it. Registering adds an entry or replaces an existing one. Lookups use the
 * control's runtime type, so a subclass of a registered type does not match and gets the default
 * behaviour. The resolver and builder manager given to the constructor are passed to the
 * configurator on each configuration call.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Data;

using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators;
using DevExpress.XtraTreeList;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.Utils;
using DevExpress.XtraLayout;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    public class TControlConfiguratorManager : IControlConfiguratorManager
    {
        /// <summary>
        /// Keyed by exact Type; each type has at most one configurator, and the latest registration
        /// wins.
        /// </summary>
        private Dictionary<Type, IControlConfigurator> AdditionalConfigurators = new Dictionary<Type, IControlConfigurator>();

        private IGridBuilderManager GridBuilderManager;

        private IDataSourceResolver DataSourceResolver;

        public TControlConfiguratorManager(IGridBuilderManager gridBuilderManager, IDataSourceResolver dataSourceResolver)
        {
            ParamMissedException.CheckParam(gridBuilderManager, "gridBuilderManager");
            ParamMissedException.CheckParam(dataSourceResolver, "dataSourceResolver");

            this.GridBuilderManager = gridBuilderManager;
            this.DataSourceResolver = dataSourceResolver;
        }

        #region IControlConfiguratorManager Members

        /// <summary>
        /// Returns false and changes nothing when no configurator is registered for the control's
        /// exact type; otherwise it runs the configurator and returns true.
        /// </summary>
        public bool ApplyAdditionalConfiguration(Control control, TAttributeView attrView, EGridWorkMode GridWorkMode)
        {
            if (!this.AdditionalConfigurators.ContainsKey(control.GetType()))
            {
                return false;
            }
            this.AdditionalConfigurators[control.GetType()].Configurate(control, attrView, this.DataSourceResolver, this.GridBuilderManager, GridWorkMode);
            return true;
        }

        public void RegisterAdditionalConfigurator(Type ControlType, IControlConfigurator configurator)
        {
            ParamMissedException.CheckParam(ControlType, "ControlType");
            ParamMissedException.CheckParam(configurator, "configurator");

            // Registering the same type again replaces the earlier configurator instead of
            // throwing.
            if (this.AdditionalConfigurators.ContainsKey(ControlType))
            {
                this.AdditionalConfigurators[ControlType] = configurator;
            }
            else
            {
                this.AdditionalConfigurators.Add(ControlType, configurator);
            }
        }
        
        /// <summary>
        /// Without a registered configurator the plain Control.Enabled property is set; otherwise
        /// the configurator applies the state.
        /// </summary>
        public void SetEnabled(Control control, Boolean IsEnabled)
        {
            if (!this.AdditionalConfigurators.ContainsKey(control.GetType()))
            {
                control.Enabled = IsEnabled;
            }
            else
            {
                this.AdditionalConfigurators[control.GetType()].SetEnabled(control, IsEnabled);
            }
        }

        #endregion
    }
}

/*
 * Contracts for extra setup of editors built from an attribute view, chosen by control type. A
 * configurator adjusts one control given the view, the data source resolver, the grid builder
 * manager and the work mode, and it can toggle the control's enabled state. The manager keeps
 * configurators registered by control type and applies them. IExtendedLookUp marks lookups that
 * have a RefreshEachTime switch.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Data;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators
{
    public interface IControlConfigurator
    {
        void Configurate(Control control, NorlavexMetaData.TAttributeView attrView, IDataSourceResolver DataSourceResolver, IGridBuilderManager GridBuilderManager, EGridWorkMode GridWorkMode);

        void SetEnabled(Control control, bool IsEnabled);
    }

    public interface IExtendedLookUp
    {
        bool RefreshEachTime { get; set; }
    }
}

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    using Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators;

    public interface IControlConfiguratorManager
    {
        bool ApplyAdditionalConfiguration(Control control, NorlavexMetaData.TAttributeView attrView, EGridWorkMode GridWorkMode);

        void RegisterAdditionalConfigurator(Type ControlType, IControlConfigurator configurator);

        void SetEnabled(Control control, bool IsEnabled);
    }
}

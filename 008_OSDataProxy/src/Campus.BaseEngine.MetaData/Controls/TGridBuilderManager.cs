/*
 * Turns entity metadata into a built grid by handing the work to an adapter chosen by the grid
 * control's runtime type. The name-based, entity-based and view-name overloads each resolve one
 * step: first the entity by application name, then a named or default view. They pass down until
 * the entityView overload picks the adapter and calls it. Adapters must be registered per control
 * type before building, and registration gives each adapter a back-reference to this manager. A
 * control type without its own adapter gets the adapter of the first registered ancestor found,
 * which is then cached under its own type.
 */
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace Campus.BaseEngine.MetaData.Controls
{
    /// <summary>
    /// Overloads let callers start from an entity name, an entity row or an already resolved view.
    /// </summary>
    public interface IGridBuilderManager
    {
        void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode, NorlavexMetaData.TEntityRow entity, string EntityViewCodeName, bool AllowUseDefaultView);

        void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode, NorlavexMetaData.TEntityRow entity, string EntityViewCodeName);
        void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode, NorlavexMetaData.TEntityRow entity);

        void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode, string EntityName, string EntityViewCodeName, bool AllowUseDefaultView);

        void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode, Campus.BaseEngine.MetaData.Data.NorlavexMetaData.TEntityView entityView);

        NorlavexMetaData dsMetaData { get; }

        void RegisterControlAdapter(Type ControlType, IGridAdapter gridAdapter);
    }

    /// <summary>
    /// Passed through to adapters unchanged; child data grids are always built with Editable.
    /// </summary>
    public enum EGridWorkMode {ReadOnly, Editable}

    /// <summary>
    /// Does the actual grid layout for one control type; its GridBuilderManager is set to the
    /// manager on registration.
    /// </summary>
    public interface IGridAdapter
    {
        object GetDataSourceFromGrid(object gridControl);
        TGridBuilderManager GridBuilderManager { get; set; }
        void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode, NorlavexMetaData.TEntityView entityView);
    }

    public class TGridBuilderManager : IGridBuilderManager
    {
        private NorlavexMetaData _dsMetaData;
        private BaseEngine.DataManage.IDataLoadersManager dataLoadersManager;
        private IServiceProvider ServiceProvider;
        public TGridBuilderManager(NorlavexMetaData dsMetaData, BaseEngine.DataManage.IDataLoadersManager dataLoadersManager
            , IServiceProvider serviceProvider)
        {
            this._dsMetaData = dsMetaData;
            this.dataLoadersManager = dataLoadersManager;
            this.ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// Adapters keyed by control type. BuildGrid also adds entries here for derived control
        /// types it resolves, so the map grows with use.
        /// </summary>
        Dictionary<Type, IGridAdapter> gridAdapters = new Dictionary<Type, IGridAdapter>();

        /// <summary>
        /// Registering a type again replaces its adapter and logs a trace warning; an information
        /// trace is written either way.
        /// </summary>
        public void RegisterControlAdapter(Type ControlType, IGridAdapter gridAdapter)
        {
            ParamMissedException.CheckParam(ControlType, "ControlType");
            ParamMissedException.CheckParam(gridAdapter, "gridAdapter");

            if (gridAdapters.ContainsKey(ControlType))
            {
                Trace.TraceWarning(string.Format("Для типа контрола '{0}' уже был зарегистрирован адаптер. ", ControlType.Name));
                gridAdapters[ControlType] = gridAdapter;
            }
            else
                gridAdapters.Add(ControlType, gridAdapter);

            // Set on every registration so the adapter can call back into this manager.
            gridAdapter.GridBuilderManager = this;

            Trace.TraceInformation(string.Format("Произведена регистрация адаптера типа '{0}' для типа контрола '{1}'."
                            , gridAdapter.GetType().Name, ControlType.Name));
        }

        /// <summary>
        /// All the other overloads end here. Null parameters throw before the try, so they surface
        /// as ParamMissedException. Any failure inside the try, including a missing adapter, is
        /// rethrown as a TracedException that names the control type and is also given the caught
        /// exception.
        /// </summary>
        public void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode
                    , NorlavexMetaData.TEntityView entityView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(DataSourceResolver, "DataSourceResolver");
            ParamMissedException.CheckParam(entityView, "entityView");

            try
            {
                //Определим адаптер для заданного типа гридового контрола
                if (!gridAdapters.ContainsKey(gridControl.GetType()))
                {
                    //если адаптер не указан, то подставим адаптер из предка, но только с первым совпадением
                    foreach (var item in gridAdapters.Keys)
                    {
                        // IsSubclassOf is strict, and the first match in the dictionary's
                        // enumeration order wins, not the closest ancestor. With adapters for
                        // Control and for a grid type, a subclass of the grid type gets whichever
                        // of the two keys is enumerated first.
                        if (gridControl.GetType().IsSubclassOf(item))
                        {
                            // Adding while enumerating the keys works only because break follows
                            // at once; another MoveNext after the Add would throw
                            // InvalidOperationException. The added entry caches the choice, so
                            // later builds take the exact-match path.
                            gridAdapters.Add(gridControl.GetType(), gridAdapters[item]); //подставим адаптер предка
                            break;
                        }
                    }

                    // Still missing here means no registered type is an ancestor of the control
                    // type.
                    if (!gridAdapters.ContainsKey(gridControl.GetType()))
                        throw new TracedException("Для типа контрола '{0}' не найден адаптер.", gridControl.GetType().Name);
                }

                Trace.TraceInformation("Запущено построение грида типа '{0}'.", gridControl.GetType().Name);

                IGridAdapter gridAdapter = gridAdapters[gridControl.GetType()];

                gridAdapter.BuildGrid(gridControl, DataSourceResolver, GridWorkMode, entityView);
            }
            catch (Exception ex)
            {
                throw new TracedException("При построении грида типа '{0}' произошла ошибка.", gridControl.GetType().Name, ex);
            }
        }


        #region IGridBuilderManager Members

        /// <summary>
        /// Always uses the entity's default view. Unlike the view overload it does not check
        /// DataSourceResolver itself; that check happens one call down.
        /// </summary>
        public void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode
            , NorlavexMetaData.TEntityRow entity)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entity, "entity");

            NorlavexMetaData.TEntityView entityView = entity.GetDefaultView();
            if (entityView == null)
                throw new TracedException("Для сущности '{0}' не найдено представление данных по умолчанию.", entity.ShortName);

            BuildGrid(gridControl, DataSourceResolver, GridWorkMode, entityView);
        }

        /// <summary>
        /// Passes false, so a missing named view throws instead of falling back to the default.
        /// </summary>
        public void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode
            , NorlavexMetaData.TEntityRow entity, string EntityViewCodeName)
        {
            BuildGrid(gridControl, DataSourceResolver, GridWorkMode, entity, EntityViewCodeName, false);
        }

        public void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode
            , NorlavexMetaData.TEntityRow entity, string EntityViewCodeName, bool AllowUseDefaultView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entity, "entity");
            ParamMissedException.CheckNotEmptyString(EntityViewCodeName, "EntityViewCodeName");

            // For example, with AllowUseDefaultView true and no view named EntityViewCodeName, the
            // default view is used. If the entity has no default view either, or the flag is
            // false, the exception below is thrown.
            NorlavexMetaData.TEntityView entityView = entity.GetView(EntityViewCodeName);

            if (entityView == null)
                if (AllowUseDefaultView)
                    entityView = entity.GetDefaultView();

            if (entityView == null)
                throw new TracedException("Для сущности '{0}' не найдено ни представление данных с именем '{1}' ни представление данных по умолчанию."
                    , entity.ShortName, EntityViewCodeName);

            BuildGrid(gridControl, DataSourceResolver, GridWorkMode, entityView);
        }

        /// <summary>
        /// EntityViewCodeName is checked for emptiness by the overload called after the entity
        /// lookup, so an unknown entity name is reported first.
        /// </summary>
        public void BuildGrid(object gridControl, IDataSourceResolver DataSourceResolver, EGridWorkMode GridWorkMode
            , string EntityName, string EntityViewCodeName, bool AllowUseDefaultView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckNotEmptyString(EntityName, "EntityName");

            NorlavexMetaData.TEntityRow entity = dsMetaData.Entity.getByAppName(EntityName);

            if (entity == null)
                throw new TracedException("Сущность с именем '{0}' не найдена.", EntityName);

            BuildGrid(gridControl, DataSourceResolver, GridWorkMode, entity, EntityViewCodeName, AllowUseDefaultView);
        }

        #endregion

        #region IGridBuilderManager Members


        /// <summary>
        /// Returns the metadata given to the constructor; the name overload above also uses it for
        /// the entity lookup.
        /// </summary>
        public NorlavexMetaData dsMetaData
        {
            get { return _dsMetaData; }
        }

        #endregion
    }
}

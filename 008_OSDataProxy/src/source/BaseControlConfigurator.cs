using System;
using Campus.BaseEngine.MetaData.Data;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using System.Windows.Forms;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators
{
    /// <summary>
    /// Базовый класс настройки контрола.
    /// </summary>
    /// <typeparam name="ControlType">Тип класса на котором будет отрабатывать данная функция настройки.</typeparam>
    public class TBaseControlConfigurator<ControlType> : IControlConfigurator
        where ControlType : Control
    {
        #region Common code
        /// <summary>
        /// Выполняет настройку контрола.
        /// </summary>
        /// <param name="control">Контрол установленный на гриде, который привязан к оперативной информации.</param>
        /// <param name="attrView">Атрибут оперативной информации, с которым связан данный контрол.</param>
        /// <param name="DataSourceResolver">Интерфейс для получения DataSet'ов при конфигурировании атрибутов.</param>
        public void Configurate(Control control, TAttributeView attrView, Campus.BaseEngine.MetaData.Common.IDataSourceResolver DataSourceResolver, IGridBuilderManager GridBuilderManager, EGridWorkMode GridWorkMode)
        {
            #region Проверка параметров
            // A null control, attribute, resolver or grid manager is rejected here, before any
            // subclass code runs.
            ParamMissedException.CheckParam(control, "control");
            ParamMissedException.CheckParam(attrView, "attrView");
            ParamMissedException.CheckParam(DataSourceResolver, "DataSourceResolver");
            ParamMissedException.CheckParam(GridBuilderManager, "GridBuilderManager");
            // The type is checked before the cast below, so a control of the wrong type raises a
            // TracedException naming the expected and actual types instead of an
            // InvalidCastException. GridWorkMode is an enum and is passed on unchecked.
            if (!(control is ControlType))
                throw new TracedException("Ожидается тип контрола '{0}' вместо '{1}'.", typeof(ControlType).ToString(), control.GetType().ToString());
            #endregion
            // Subclasses receive an already typed control and never see one of another type.
            InternalConfigurate((ControlType)control, attrView, DataSourceResolver, GridBuilderManager, GridWorkMode);
        }
        #endregion

        
        /// <summary>
        /// Изменить доступность контрола для пользователя. Не определено.
        /// </summary>
        /// <param name="control">Контрол для которого производится установка рисования.</param>
        /// <param name="IsEnabled">Признак рисования контрола.</param>
        public virtual void SetEnabled(Control control, bool IsEnabled)
        {
            
        }

        /// <summary>
        /// Абстрактнай функция конфигурирования контрола.
        /// </summary>
        /// <param name="control">Контрол на котором производится настройка.</param>
        /// <param name="attrView">Атрибут оперативной информации, с которым связан данный контрол.</param>
        /// <param name="DataSourceResolver">Интерфейс для получения DataSet'ов при конфигурировании атрибутов.</param>
        /// <param name="GridWorkMode">Режим редактирования.</param>
        public virtual void InternalConfigurate(ControlType control, TAttributeView attrView, Campus.BaseEngine.MetaData.Common.IDataSourceResolver DataSourceResolver, IGridBuilderManager GridBuilderManager, EGridWorkMode GridWorkMode)
        {
            // The base version always throws NotSupportedException, so any configurator reached
            // through Configurate must override this method.
            throw new NotSupportedException();
        }
    }
}

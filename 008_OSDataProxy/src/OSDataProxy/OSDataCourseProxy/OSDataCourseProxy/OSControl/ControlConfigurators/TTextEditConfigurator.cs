/*
 * Configures a DevExpress TextEdit through the base configurator. The edit is read-only when the
 * attribute view, the attribute row or the grid mode says so. Its maximum length comes from the
 * attribute's data length when one is set. SetEnabled maps the enabled state onto ReadOnly only.
 */
using System.Windows.Forms;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators
{
    /// <summary>
    /// Конфигуратор для контрола класса TextEdit
    /// </summary>
    public class TTextEditConfigurator : TBaseControlConfigurator<TextEdit>
    {
        public override void InternalConfigurate(TextEdit control, TAttributeView attrView, 
            IDataSourceResolver DataSourceResolver, IGridBuilderManager GridBuilderManager, EGridWorkMode GridWorkMode)
        {
            //Если атрибут только для чтения
            if (attrView.IsReadOnly||attrView.AttributeRow.IsReadonly|| GridWorkMode == EGridWorkMode.ReadOnly)
            {
                control.Properties.ReadOnly = true;
            }
            else
            {
                control.Properties.ReadOnly = false;
            }
            // When DataLength is null, MaxLength is not touched, so the editor keeps whatever
            // limit it already had.
            if (!attrView.AttributeRow.IsDataLengthNull())
                control.Properties.MaxLength = attrView.AttributeRow.DataLength;
        }

        /// <summary>
        /// Unlike the lookup configurator, this never changes the Enabled property.
        /// </summary>
        public override void SetEnabled(Control control, bool IsEnabled)
        {
            ParamMissedException.CheckParam(control, "control");
            if (!(control is TextEdit))
                throw new TracedException("Контрол не является TextEdit.");
            ((TextEdit) control).Properties.ReadOnly = !IsEnabled;
        }
    }
}

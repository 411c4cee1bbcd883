/*
 * Builds the columns of a DevExpress ASPxGridView from entity view metadata and reads the grid's
 * bound data source back. BuildGridInternal walks the entity's attribute views in their defined
 * order, adds a column for each visible one, and sets its binding, caption, date format and
 * grouping.
 */
using System;
using Campus.BaseEngine.MetaData.Controls.GridAdapter;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.Utils;
using DevExpress.Web.ASPxGridView;

namespace Campus.BaseEngine.MetaData.Controls.Web
{
    /// <summary>
    /// Адаптер для стандартного грида, DevExress-а.
    /// </summary>
    public class TDevExressASPxGridAdapter : TBaseGridAdapter<ASPxGridView>
    {
        /// <summary>
        /// Метод построения грида.
        /// </summary>
        /// <param name="gridControl">Грид для построения.</param>
        /// <param name="GridWorkMode">Режим работы с гридом.</param>
        /// <param name="entityView">Представление.</param> 
        protected override void BuildGridInternal(ASPxGridView gridControl, EGridWorkMode GridWorkMode, TEntityView entityView)
        {
            // These checks sit outside the try, so a missing argument is thrown as is and not
            // wrapped in TracedException.
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entityView, "entityView");

            try
            {
                // Turning off auto-generation and clearing the columns leaves only the metadata
                // columns, and stops a second build from adding the same columns again.
                gridControl.AutoGenerateColumns = false;
                gridControl.Columns.Clear();

                foreach (TAttributeView attributeView in entityView.GetAttributeViewsOrdered())
                {
                    if (!attributeView.IsVisibleView) continue;
                    GridViewDataColumn gridViewDataColumn = null;

                    // The type is matched by its name as a string. Only "System.DateTime" gets a
                    // date column; every other type gets a plain data column.
                    switch (attributeView.AttributeRow.AppColumnType.AppColumnType)
                    {
                        case "System.DateTime":
                            var gridViewDataDateColumn = new GridViewDataDateColumn();
                            gridViewDataDateColumn.FieldName = attributeView.AttributeRow.AppName;
                            gridViewDataDateColumn.Caption = attributeView.ShortName;
                            gridViewDataColumn = gridViewDataDateColumn;
                            // If the mask is null or empty, the column keeps the control's default
                            // date display format.
                            if (!attributeView.IsEditMaskNull() && attributeView.EditMask != "")
                            {
                                gridViewDataDateColumn.PropertiesDateEdit.DisplayFormatString = attributeView.EditMask;
                            }
                            break;
                        default:
                            gridViewDataColumn = new GridViewDataColumn(attributeView.AttributeRow.AppName, attributeView.ShortName);
                            break;
                    }

                    // A foreign-key attribute is bound to the foreign key's AppName. This replaces
                    // the FieldName set above, date columns included.
                    if (attributeView.AttributeRow.IsInForeignKey)
                    {
                        gridViewDataColumn.FieldName = attributeView.AttributeRow.GetForeignKey().AppName;
                    }

                    if (attributeView.GroupIndex > 0)
                    {
                        // The metadata group index starts at 1, and 0 or less means no grouping.
                        // For example, 2 becomes grid group index 1.
                        gridViewDataColumn.GroupIndex = attributeView.GroupIndex - 1;
                    }

                    gridControl.Columns.Add(gridViewDataColumn);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building columns is wrapped here, and the cause is kept as the
                // inner exception.
                throw new TracedException("При построении грида типа 'System.Web.UI.WebControls.GridView' произошла ошибка.", ex);
            }
        }

        /// <summary>
        /// Получить источник данных с грида.
        /// </summary>
        public override object GetDataSourceFromGrid(object gridControl)
        {
            // Passing a grid that is not an ASPxGridView makes this cast throw.
            return ((ASPxGridView)gridControl).DataSource;
        }
    }
}

/*
 * Configures a DevExpress LookUpEdit from attribute metadata. It sets read-only state from the
 * attribute and grid mode. When the attribute has a foreign key, it binds the parent entity as the
 * initial data source, builds the dropdown grid through the grid builder manager, and attaches a
 * QueryPopUp handler. That handler reloads data for the edited row just before the popup opens.
 * The handler normally runs once and then detaches itself; it stays attached for lookups that ask
 * to refresh each time. SetEnabled maps the enabled state onto ReadOnly.
 */
using System;
using System.Windows.Forms;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.Utils;
using DevExpress.XtraEditors;
using SOLMEVIO.WinUI.Forms;
using System.Data;
using DevExpress.XtraEditors.Repository;
using System.ComponentModel;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators
{
    public class TDevLookUpConfigurator : IControlConfigurator
    {

        public void Configurate(Control control, TAttributeView attrView,
            IDataSourceResolver DataSourceResolver, IGridBuilderManager GridBuilderManager, EGridWorkMode GridWorkMode)
        {

            ParamMissedException.CheckParam(attrView, "attrView");
            ParamMissedException.CheckParam(DataSourceResolver, "DataSourceResolver");
            ParamMissedException.CheckParam(GridBuilderManager, "GridBuilderManager");
            
            if(!(control is DevExpress.XtraEditors.LookUpEdit))
                throw new TracedException("Тип контрола '{0}' не поддерживается конфигуратором '{1}'.", control.GetType().Name, this.GetType().Name);

            var lookUpEdit = (LookUpEdit)control;

            // The edit shows three dashes instead of an empty box while its value is null.
            lookUpEdit.Properties.NullText = "---";

            // Any one of three sources makes the edit read-only: the attribute view, the attribute
            // row, or the grid mode. The else branch sets false explicitly, so a read-only state
            // left from an earlier call is cleared.
            if (attrView.IsReadOnly || attrView.AttributeRow.IsReadonly||GridWorkMode==EGridWorkMode.ReadOnly )
            {
                lookUpEdit.Properties.ReadOnly = true;
            }
            else
            {
                lookUpEdit.Properties.ReadOnly = false;
            }

            // Without a foreign key the method stops after the read-only setup: no data source,
            // dropdown grid or popup handler is attached.
            var key = attrView.AttributeRow.GetForeignKey();
            // Captured by the popup handler. When it is non-null, popup data comes from this
            // linked view instead of the key's parent entity.
            var entityView = attrView.LinkedEntityView;

            if (key != null)
            {
                lookUpEdit.Properties.DataSource = DataSourceResolver.GetDataSource(key.ParentRelation.Entity);
                // Only the first key attribute of the parent relation becomes the value member, so
                // a multi-part key is matched on its first part alone.
                lookUpEdit.Properties.ValueMember = key.ParentRelation.GetKeyAttributeRows()[0].Attribute.AppName;
                lookUpEdit.Properties.DisplayMember = key.ParentRelation.Entity.GetDefaultView().GetDefaultAttribute().AttributeRow.AppName;

                GridBuilderManager.BuildGrid(lookUpEdit, DataSourceResolver, EGridWorkMode.ReadOnly,
                    key.ParentRelation.Entity,"SimpleLookUp", true);

                // Declared before it is assigned so the lambda can refer to itself when it
                // unsubscribes from QueryPopUp.
                CancelEventHandler handler = null;

                handler = (sender, e) =>
                              {
                                  try
                                  {
                                      // A read-only edit keeps its initial data source, and the
                                      // handler stays attached. If the edit later becomes
                                      // editable, the reload happens on the next popup.
                                      if (((LookUpEdit) sender).Properties.ReadOnly)
                                          return;

                                      // The old data source is detached before the new one is
                                      // resolved. If resolving throws, the edit is left with no
                                      // data source, and the finally block still hides the loading
                                      // indicator.
                                      fLoading.ShowLoading("Идет загрузка...");

                                      ((LookUpEdit) sender).Properties.DataSource = null;

                                      object dataSource = null;

                                      if (entityView != null)
                                      {
                                          // The control's Tag is passed to the resolver as the row
                                          // being edited. It must be a DataRow or null; any other
                                          // type makes the cast throw, and the general catch
                                          // reports the error.
                                          dataSource = DataSourceResolver.GetDataSource(entityView, true, key,
                                                                                        (DataRow)((Control) ((LookUpEdit) sender))
                                                                                            .Tag);
                                      }
                                      else
                                      {
                                          dataSource = DataSourceResolver.GetDataSource(key.ParentRelation.Entity, true,key,
                                                                                        (DataRow)((Control) ((LookUpEdit) sender))
                                                                                            .Tag);
                                      }

                                      ((LookUpEdit) sender).Properties.DataSource = dataSource;

                                      // Detaches after the first successful load unless the
                                      // control implements IExtendedLookUp with RefreshEachTime
                                      // set. An exception thrown before this line skips the
                                      // detach, so the next popup retries the load.
                                      if (!(sender is IExtendedLookUp && ((IExtendedLookUp) sender).RefreshEachTime))
                                      {
                                          ((LookUpEdit) sender).QueryPopUp -= handler;
                                      }
                                  }
                                  catch (ConstraintException ex)
                                  {
                                      // Constraint errors are reported with the row errors
                                      // collected from the DataSet that holds the table of the
                                      // entity being loaded.
                                      var errorEntity = entityView != null ? entityView.Entity : key.ParentRelation.Entity;
                                      fErrorMessage.ShowErrorMessage(
                                          TExceptionTextBuilder.
                                              GetDataSetErrors(DataSourceResolver.GetDataTable(
                                                  DataSourceResolver.GetDataSource(errorEntity)).DataSet), ex);
                                  }
                                  catch (Exception ex)
                                  {
                                      fErrorMessage.ShowErrorMessage("При загрузке данных произошла ошибка.", ex);
                                  }
                                  finally
                                  {
                                      fLoading.HideLoading();
                                  }
                              };

                lookUpEdit.QueryPopUp += handler;
                
            }
        }

        /// <summary>
        /// Disabling only makes the edit read-only and leaves Enabled unchanged. Enabling also sets
        /// Enabled to true, in case it was switched off elsewhere.
        /// </summary>
        public void SetEnabled(Control control, bool IsEnabled)
        {
            ParamMissedException.CheckParam(control, "control");
            if (!(control is DevExpress.XtraEditors.LookUpEdit))
                throw new TracedException("Тип контрола '{0}' не поддерживается конфигуратором '{1}'.", control.GetType().Name, this.GetType().Name);

            (control as LookUpEdit).Properties.ReadOnly = !IsEnabled;
            if (IsEnabled)
                control.Enabled = true;
        }
    }
}

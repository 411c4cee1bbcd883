/*
 * Shows the child rows of a parent DataRow in a DevExpress grid with add, edit and delete buttons,
 * and attaches such grids to a parent row. TChildDataControlsBinder walks a control tree. For each
 * IChildDataControl it finds, it resolves the data source from the control's ForeignKey and the
 * parent row, stores the resolver and the parent row, and subscribes the caller's handlers. The
 * grid does not save, edit or delete child rows itself. It checks permissions, builds new child
 * rows and raises events such as onChildRowEdit, onChildRowDelete and onParentRowNewToAddToTable
 * for the host to act on. ForeignKey has to be set on a grid before binding, because the binder
 * and every permission check read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Campus.BaseEngine.MetaData.Data;
using SOLMEVIO.WinUI.Forms;
using System.Data;
using Campus.BaseEngine.Utils;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using Campus.BaseEngine.MetaData.Common;
using Microsoft.Practices.CompositeUI;
using Campus.BaseEngine.MetaData.DataAccess;
using EntityType = Campus.BaseEngine.MetaData.DataAccess.EDataItemAction;
using EntityView = Campus.BaseEngine.MetaData.DataAccess.EEntityAction;
using Campus.BaseEngine.DataManage;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;

namespace Campus.BaseEngine.MetaData.Controls.ChildDataControls
{
    /// <summary>
    /// Carries the rows an event refers to: one new child row, the parent row, or the rows
    /// currently selected in the grid.
    /// </summary>
    public class TDataRowsArgs : EventArgs
    {
        public DataRow[] rows;
    }
    /// <summary>
    /// Asks whether one cell of a child row may be edited. The constructor throws on a null row, a
    /// null view or an empty field name.
    /// </summary>
    public class CheckRowColumnAccessArgs : EventArgs
    {
        public readonly DataRow row;
        public readonly string filedName;
        public readonly Campus.BaseEngine.MetaData.Data.NorlavexMetaData.TEntityView entityView;
        public CheckRowColumnAccessArgs(DataRow row, string FiledName, Campus.BaseEngine.MetaData.Data.NorlavexMetaData.TEntityView entityView)
        {
            ParamMissedException.CheckParam(row, "row");
            ParamMissedException.CheckParam(entityView, "entityView");
            ParamMissedException.CheckNotEmptyString(FiledName, "FiledName");
            this.row = row;
            this.filedName = FiledName;
            this.entityView = entityView;
        }        
    }
    /// <summary>
    /// Упрощенный использования дочерних контролов.
    /// </summary>
    public class TChildDataControlsBinder : IChildDataControlsBinder
    {
        /// <summary>
        /// Связывает контролы дочерних данных с соответствующим контролом дочерних данных из по связям с таблицей родительской записи с ремении родительской записи.
        /// </summary>
        /// <param name="ParentControl">Контрол на форме, содержащий(по которому размещены) контролы дочерних данных для привязки. Все контролы дочерних данных на нем, и по их ForeignKey запускается поиск связи из DataRow.Table.ChildRelations.</param>
        /// <param name="row">Родительская запись  на которого ищется ForeignKey из DataRow.Table.ChildRelations для контрола дочерних данных</param>
        /// <param name="resolver">Root для поиска relation в dataset по row.table</param>
        /// <param name="onChildRowAdd">Обработчик события onChildRowAdd связываемых контролов</param>
        /// <param name="onChildRowEdit">Обработчик события onChildRowEdit связываемых контролов</param>
        public void Bind(Control ParentControl, DataRow row, Campus.BaseEngine.MetaData.Common.IDataSourceResolver resolver, EventHandler<EventArgs> onChildRowAdd, EventHandler<TDataRowsArgs> onChildRowDelete, EventHandler<TDataRowsArgs> onChildRowEdit, CheckRowColumnAccess onCheckRowColumnAccess, EventHandler<TDataRowsArgs> onDataItemNeedToAddToTable, EventHandler onDataChanged)
        {
            ParamMissedException.CheckParam(ParentControl, "ParentControl");
            ParamMissedException.CheckParam(row, "row");
            ParamMissedException.CheckParam(resolver, "resolver");

            // A child data control is bound and its own child controls are not searched; any other
            // control is searched recursively. Handlers are added with +=, so binding the same
            // control twice subscribes each handler twice.
            if (ParentControl is IChildDataControl)
            {
                IChildDataControl control = (IChildDataControl)ParentControl;
                control.DataSource = resolver.GetDataSourceForRelation(control.ForeignKey, row, true);
                control.dataSourceResolver = resolver;
                // The parent row is kept both in the grid's Tag and in ParentRow.
                control.DataGrid.Tag = row;
                control.ParentRow = row;
                control.onChildRowAdd += onChildRowAdd;
                control.onChildRowDelete += onChildRowDelete;
                control.onChildRowEdit += onChildRowEdit;
                control.onCheckRowColumnAccess += onCheckRowColumnAccess; 
                control.onParentRowNewToAddToTable += onDataItemNeedToAddToTable;
                control.onDataChanged += onDataChanged;
            }
            else
                foreach (Control C in ParentControl.Controls)
                {
                    Bind(C, row, resolver, onChildRowAdd, onChildRowDelete, onChildRowEdit, onCheckRowColumnAccess, onDataItemNeedToAddToTable, onDataChanged);
                }

        }
    }

    public partial class ucChildDataDevExGrid : UserControl, IChildDataControl
    {
        /// <summary>
        /// Filled by the CompositeUI container. When it is not injected, it stays null and every
        /// service check is skipped, so only the view and foreign-key flags decide.
        /// </summary>
        [ServiceDependency]
        public IDataAccessService dataAccessService { get; set; }
        [ServiceDependency]
        public IDataLoadersManager DataLoadersManager { get; set; }


        public ucChildDataDevExGrid()
        {
            InitializeComponent();
        }
        DataRow parentRow;
        /// <summary>
        /// Setting a non-null parent row refreshes the enabled state of the edit and delete buttons
        /// from the current selection.
        /// </summary>
        public DataRow ParentRow
        {
            set
            {
                parentRow = value;
                if (parentRow != null)
                    UpdateActionState();
            }
            get
            {
                return parentRow;
            }
        }
        /// <summary>
        /// True when the foreign key's entity view has no SaveMode value or has SaveMode set. When
        /// false, adding saves the parent row at once, and editing or deleting requires the parent
        /// row to be unchanged.
        /// </summary>
        bool SaveMode
        {
            get { return this.ForeignKey.EntityView.IsSaveModeNull() || ForeignKey.EntityView.SaveMode; }
        }
        TForeignKey _ForeignKey;
        /// <summary>
        /// Assigning the same reference again does nothing. Assigning null leaves the buttons and
        /// the grid's editability as they were.
        /// </summary>
        public TForeignKey ForeignKey
        {
            set
            {
                if (_ForeignKey == value)
                    return;
                _ForeignKey = value;
                if (_ForeignKey != null)
                    ResetAllowedActions();
            }
            get
            {
                return _ForeignKey;
            }
        }

        /// <summary>
        /// Every button is made visible first, then each failed check hides one. The grid is made
        /// read-only when either view is read-only, but nothing here makes it editable again.
        /// Throws when the key has no child entity view.
        /// </summary>
        private void ResetAllowedActions()
        {
            TEntityView childEntityView = this.ForeignKey.ChildEntityView;
            if (childEntityView == null)
                throw new TracedException("Для связи '{0}' не найдено представление.", this.ForeignKey.KeyCaption);
            tsbAdd.Visible = true;
            tsbEdit.Visible = true;
            tsbDelete.Visible = true;

            if (childEntityView.IsReadOnly || ForeignKey.EntityView.IsReadOnly)
                gvData.OptionsBehavior.Editable = false;

            // tsbAdd.Visible == DataAccess.IsAllowAdd -view.-FK.
            if (!IsAllowAdd())
                tsbAdd.Visible = false;

            // SelectedRow can be null here, and then the service check receives a null child row.
            if (!IsAllowEdit(this.SelectedRow))
                tsbEdit.Visible = false;

            if (!IsAllowDelete(this.SelectedRow))
                tsbDelete.Visible = false;

            CheckVisibleButtons();
        }

        /// <summary>
        /// Available is used because a button's Visible getter also returns false while the toolbar
        /// itself is hidden, whereas Available keeps the button's own setting. The toolbar is
        /// hidden only when no button is available.
        /// </summary>
        private void CheckVisibleButtons()
        {
            foreach (ToolStripItem B in tsActions.Items)
            {
                if (B.Available)
                {
                    tsActions.Visible = true;
                    return;
                }
            }
            tsActions.Visible = false;
        }
        /// <summary>
        /// Returns False only when the service explicitly answers False, for the foreign-key action
        /// (checked only when there is a parent row) or for the child entity action. Any other
        /// answer, and a missing service, give True.
        /// </summary>
        EExtendedBool CheckDataAccess(EntityView action, DataRow ChildRow, EntityType childRowAction)
        {
            if (this.dataAccessService != null)
            {
                // Проверяем не запрещено ли FK
                if (ParentRow != null)
                {
                    if (dataAccessService.DoAllowForeignKeyAction(ForeignKey, ParentRow, ChildRow, childRowAction) == EExtendedBool.False)
                        return EExtendedBool.False;
                }
                // Проверяем не запрещено ли главное представление
                if (dataAccessService.DoAllowEntityAction(ForeignKey.ChildEntityView.Entity, action) == EExtendedBool.False)
                    return EExtendedBool.False;
            }
            return EExtendedBool.True;
        }
        // Доступ к добавлению
        bool IsAllowAdd()
        {
            // A service veto comes first. Otherwise the view must allow adding and the key's
            // DenyAdd must be null or false. For example, IsAllowAdd true with DenyAdd null allows
            // adding, while DenyAdd true forbids it.
            if (dataAccessService != null && CheckDataAccess(EntityView.Add, null, EntityType.AddNew) == EExtendedBool.False)
                return false;
            return ForeignKey.ChildEntityView.IsAllowAdd && (ForeignKey.IsIsDenyAddNull() || !ForeignKey.IsDenyAdd);
        }
        // Доступ к редактированию
        bool IsAllowEdit(DataRow Row)
        {
            if (dataAccessService != null && CheckDataAccess(EntityView.Edit, Row, EntityType.Edit) == EExtendedBool.False)
                return false;
            return ForeignKey.ChildEntityView.IsAllowEdit && (ForeignKey.IsIsDenyEditNull() || !ForeignKey.IsDenyEdit);
        }
        // Доступ к удалению
        bool IsAllowDelete(DataRow Row)
        {
            if (dataAccessService != null && CheckDataAccess(EntityView.Delete, Row, EntityType.Delete) == EExtendedBool.False)
                return false;
            return ForeignKey.ChildEntityView.IsAllowDelete && (ForeignKey.IsIsDenyDeleteNull() || !ForeignKey.IsDenyDelete);
        }

        /// <summary>
        /// Returns the focused row whenever at least one row is selected, so with multiple
        /// selection it is the focused row, not every selected one. Returns null when nothing is
        /// selected.
        /// </summary>
        DataRow SelectedRow
        {
            get
            {
                if (gvData.SelectedRowsCount == 0)
                    return null;
                return (gvData.GetDataRow(gvData.FocusedRowHandle));
            }
        }

        /// <summary>
        /// The value goes straight to the grid. AddChildRow later rewrites its RowFilter only when
        /// it is a DataView.
        /// </summary>
        public object DataSource
        {
            set
            {
                gcData.DataSource = value;
            }
            get
            {
                return gcData.DataSource;
            }
        }

        public Control DataGrid
        {
            get { return gcData; }
        }

        private void tsbAdd_Click(object sender, EventArgs e)
        {
            AddChildRow();
        }

        private void AddChildRow()
        {
            try
            {
                if (!IsAllowAdd())
                    return;
                // A parent row not yet in a table is first offered to the host. If it is still
                // detached afterwards, it is added to its own Table so the child can refer to it.
                if (ParentRow.RowState == DataRowState.Detached)
                {
                    ParentRowNewToAddToTable();
                    if (ParentRow.RowState == DataRowState.Detached)
                        ParentRow.Table.Rows.Add(ParentRow);
                }
                // The parent row is saved now. Then each minus sign followed by digits in the view
                // filter is replaced with the saved primary key. For example, "ParentId = -1" with
                // saved key 57 becomes "ParentId = 57".
                if (!SaveMode)
                {
                    DataLoadersManager.SaveRow(parentRow);
                    if (DataSource is DataView)
                        (DataSource as DataView).RowFilter = System.Text.RegularExpressions.Regex.Replace( (DataSource as DataView).RowFilter, @"\-\d+", parentRow[parentRow.Table.PrimaryKey[0]].ToString());
                }
                // The new row is created from the child entity's table but is not added to it. The
                // host receives it through onChildRowEdit, so adding and editing share one event.
                DataTable T = dataSourceResolver.GetDataTable(dataSourceResolver.GetDataSource(ForeignKey.GetChildView().Entity));
                DataRow newRow = T.NewRow();

                // Заполняем связанными значениями

                TKeyAttributeRow[] ClildKeyAttributes = ForeignKey.KeyProperty.GetKeyAttributeRows();
                // The child and parent key attributes are matched by position: the i-th parent
                // value is copied into the i-th child column.
                TKeyAttributeRow[] ParentKeyAttributes = ForeignKey.KeyProperty.ParentRelation.GetKeyAttributeRows();
                for (int i = 0; i < ClildKeyAttributes.Length; i++)
                    newRow[ClildKeyAttributes[i].Attribute.AppName] = ParentRow[ParentKeyAttributes[i].Attribute.AppName];

                // Если ключ является пользовательским и его не нужно автоматически генерировать в базе
                // то генерируем его сразу
                if (T.PrimaryKey.Length == 1 && T.PrimaryKey[0].DataType == typeof(Guid))
                    newRow[T.PrimaryKey[0]] = Guid.NewGuid();

                if (onChildRowEdit != null)
                    onChildRowEdit(this, new TDataRowsArgs{ rows = new DataRow[] { newRow } }); 
            }
            catch(Exception ex)
            {
                // Any failure, including a missing service or a wrong filter, ends the add and is
                // shown to the user instead of being rethrown.
                fErrorMessage.ShowErrorMessage("При добавлении дочерних данных произошла ошибка", ex);
            }

        }

        /// <summary>
        /// Raised before the parent row is forced into its table, so the host can add it to the
        /// right table first.
        /// </summary>
        private void ParentRowNewToAddToTable()
        {
            if (onParentRowNewToAddToTable != null)
                onParentRowNewToAddToTable(this, new TDataRowsArgs { rows = new DataRow[] { this.ParentRow } });
        }
        /// <summary>
        /// Это событие вызывается в случае, если было вызвано добавление дочерней записи у несохраненной родительской записи. 
        /// Обработчик события должен добавить родительскую запись в соответствующую таблицу.
        /// </summary>
        public event EventHandler<TDataRowsArgs> onParentRowNewToAddToTable;

        private void tsbEdit_Click(object sender, EventArgs e)
        {
            EditSelectedRows();
        }
        /// <summary>
        /// Checks run in this order: the parent must be saved when SaveMode is off, the key must
        /// not deny editing, a handler must exist, and rows must be selected. If any one selected
        /// row fails IsAllowEdit, no event is raised at all.
        /// </summary>
        private void EditSelectedRows()
        {
            if (!SaveMode && ParentRow.RowState != DataRowState.Unchanged)
            {
                fErrorMessage.ShowErrorMessage("Перед открытием дочерней записи необходимо сохранить изменения в родительской записи.");
                return;
            }
            if (!ForeignKey.IsIsDenyEditNull() && ForeignKey.IsDenyEdit)
                return;
            if (onChildRowEdit == null)
                return;
            DataRow[] rows = GetRows();
            if (rows == null || rows.Length == 0)
                return;
            foreach (DataRow row in rows)
                if (!IsAllowEdit(row))
                    return;
            onChildRowEdit(this, new TDataRowsArgs() { rows = rows });
        }

        /// <summary>
        /// Returns null rather than an empty array when nothing is selected; callers check both.
        /// </summary>
        private DataRow[] GetRows()
        {
            if (this.gvData.SelectedRowsCount == 0)
                return null;
            List<DataRow> result = new List<DataRow>(this.gvData.SelectedRowsCount);
            foreach (int handle in this.gvData.GetSelectedRows())
            {
                result.Add(this.gvData.GetDataRow(handle));
            }
            return result.ToArray();
        }

        private void tsbDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (!SaveMode && ParentRow.RowState != DataRowState.Unchanged)
                {
                    fErrorMessage.ShowErrorMessage("Перед удалением дочерней записи необходимо сохранить изменения в родительской записи.");
                    return;
                }

                DeleteSelectedRows();
            }
            catch (Exception E)
            {
                fErrorMessage.ShowErrorMessage(E);
            }
        }

        /// <summary>
        /// Every selected row is checked before anything is raised, so one forbidden row cancels
        /// the whole delete. The Delete key calls this directly, without the parent-row check done
        /// in tsbDelete_Click.
        /// </summary>
        private void DeleteSelectedRows()
        {
            if (this.GetRows() != null)
                foreach (DataRow row in this.GetRows())
                    if (!IsAllowDelete(row))
                        return;
            if (onChildRowDelete == null)
                return;
            {
                DataRow[] rows = GetRows();
                if (rows == null || rows.Length == 0)
                    return;
                onChildRowDelete(this, new TDataRowsArgs() { rows = rows });
            }
        }

        #region Grid methods
        private void gcData_DoubleClick(object sender, EventArgs e)
        {
            EditSelectedRows();
        }

        /// <summary>
        /// Keys are ignored while a cell editor is open, so Delete and Insert act on the cell text
        /// instead of the rows.
        /// </summary>
        private void gcData_ProcessGridKey(object sender, KeyEventArgs e)
        {
            if (gvData.State == GridState.Editing)
                return;
            try
            {
                // Both checks run for one key, but a key code matches at most one of them.
                if (e.KeyCode == Keys.Delete)
                {
                    DeleteSelectedRows();
                }

                if (e.KeyCode == Keys.Insert)
                    AddChildRow();
            }
            catch (Exception E)
            {
                fErrorMessage.ShowErrorMessage(E);
            }
        }

        #endregion
        #region Active methods
        /// <summary>
        /// Editing is allowed when no handler is subscribed. When the handler returns false, or the
        /// check throws, the editor is not opened.
        /// </summary>
        private void gvData_ShowingEditor(object sender, CancelEventArgs e)
        {
            try
            {
                DataRow row = this.gvData.GetDataRow(this.gvData.FocusedRowHandle);
                if (onCheckRowColumnAccess != null)
                    e.Cancel = !onCheckRowColumnAccess(this, new CheckRowColumnAccessArgs(row, this.gvData.FocusedColumn.FieldName, this.ForeignKey.ChildEntityView));
            }
            catch (Exception E)
            {
                e.Cancel = true;
                fErrorMessage.ShowErrorMessage("При проверке прав доступа произошла ошибка.", E);
            }
        }

        private void gvData_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter opens the selected rows, like a double click or the edit button.
            if (e.KeyChar == '\r') // Enter
            {
                EditSelectedRows();
            }
        }
        private void gvData_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateActionState();
        }
        /// <summary>
        /// With no selection nothing changes, so the buttons keep their previous enabled state.
        /// Each button is enabled only when every selected row passes its check. The return in the
        /// second loop ends the method just as a break would.
        /// </summary>
        private void UpdateActionState()
        {
            if (GetRows() == null)
                return;

            tsbEdit.Enabled = true;
            foreach (DataRow row in this.GetRows())
                if (!IsAllowEdit(row))
                {
                    tsbEdit.Enabled = false;
                    break;
                }

            tsbDelete.Enabled = true;
            foreach (DataRow row in this.GetRows())
                if (!IsAllowDelete(row))
                {
                    tsbDelete.Enabled = false;
                    return;
                }
        }
        #endregion
        #region ICrossControl Member
        public event EventHandler<EventArgs> onChildRowAdd;

        /// <summary>
        /// Возникает при добавлении и редактировании дочерних записей.
        /// </summary>
        public event EventHandler<TDataRowsArgs> onChildRowEdit;
        /// <summary>
        /// Возникает, когда удаляются дочерние записи.
        /// </summary>
        public event EventHandler<TDataRowsArgs> onChildRowDelete;
        /// <summary>
        /// Запрос обработчику о разрешении изменения значения ячейки. 
        /// Если обработчик возращает false, то ячейка не редактируется. Этот метод предназначен для ограничения доступа.
        /// </summary>
        public event CheckRowColumnAccess onCheckRowColumnAccess;

        /// <summary>
        /// Возникает при изменении дочерних данных.
        /// </summary>
        public event EventHandler onDataChanged;

        /// <summary>
        /// Set by the binder. AddChildRow uses it to find the child entity's table.
        /// </summary>
        public IDataSourceResolver dataSourceResolver { get; set; }

        #endregion
        #region Binded controll events

        /// <summary>
        /// Every edited cell raises onDataChanged, which passes null event arguments.
        /// </summary>
        private void gvData_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            RaiseonDataChanged();
        }
        private void RaiseonDataChanged()
        {
            if (onDataChanged != null)
                onDataChanged(this, null);
        }
        #endregion
    }
}

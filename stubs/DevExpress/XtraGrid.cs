// Stand-in for DevExpress XtraGrid (WinForms): GridControl, its views (Grid, Banded, AdvBanded, Card, Layout),
// columns and bands. Only the members that 008 calls. A GridControl shows its main view through a WinForms
// DataGridView: one DataGridView column per visible GridColumn in VisibleIndex order (a column whose ColumnEdit is a
// RepositoryItemLookUpEdit becomes a combo-box column over the lookup list, showing the items' display text), rows
// sorted by the grouped and then the sorted columns. The DataGridView's selection, focus, edits and keys are reported
// as the view's.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        private readonly DataGridView grid = new DataGridView();
        private BaseView mainView;
        private object dataSource;
        private int initCount;

        public GridControl()
        {
            grid.Dock = DockStyle.Fill;
            grid.AutoGenerateColumns = false;
            grid.AllowUserToAddRows = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill; // as GridView's default ColumnAutoWidth
            Controls.Add(grid);
            ViewCollection = new ViewCollection(this);
            RepositoryItems = new RepositoryItemCollection();
            grid.KeyDown += (s, e) => { if (ProcessGridKey != null) ProcessGridKey(this, e); };
            grid.KeyPress += (s, e) => { if (View != null) View.RaiseKeyPress(e); };
            grid.DoubleClick += (s, e) => OnDoubleClick(e);
            grid.SelectionChanged += (s, e) => { if (View != null) View.RaiseSelectionChanged(); };
            grid.CellValueChanged += (s, e) => { if (View != null && e.RowIndex >= 0) View.RaiseCellValueChanged(e.RowIndex, e.ColumnIndex); };
            grid.CellBeginEdit += (s, e) => { if (View != null) e.Cancel = View.RaiseShowingEditor(e.ColumnIndex); };
        }

        public ViewCollection ViewCollection { get; private set; }

        public RepositoryItemCollection RepositoryItems { get; private set; }

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    value.GridControl = this;
                }
                RefreshView();
            }
        }

        /// <summary>The view shown by the control (the main view).</summary>
        public BaseView DefaultView
        {
            get { return mainView; }
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RefreshView(); }
        }

        public event KeyEventHandler ProcessGridKey;

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            RefreshView();
        }

        internal DataGridView Grid
        {
            get { return grid; }
        }

        private ColumnView View
        {
            get { return mainView as ColumnView; }
        }

        /// <summary>Rebuilds the DataGridView's columns and rows from the main view and the data source.</summary>
        internal void RefreshView()
        {
            if (initCount > 0 || (mainView != null && mainView.IsInitializing)) return;
            GridView gridView = mainView as GridView;
            List<GridColumn> columns = View == null ? new List<GridColumn>() : View.VisibleColumns.ToList();
            string sort = string.Join(",", columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex)
                .Concat(columns.Where(c => c.GroupIndex < 0 && c.SortIndex >= 0).OrderBy(c => c.SortIndex))
                .Select(c => "[" + c.FieldName + "]").ToArray());
            grid.MultiSelect = gridView == null || gridView.OptionsSelection.MultiSelect;
            grid.ReadOnly = gridView != null && !gridView.OptionsBehavior.Editable;
            GridPresenter.Show(grid, dataSource, columns.Select(c => new GridPresenter.Column(c.FieldName, c.Caption,
                !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly, c.DisplayFormat.FormatString, c.ColumnEdit)), sort);
        }
    }

    public class ViewCollection : Collection<BaseView>
    {
        private readonly GridControl owner;

        internal ViewCollection(GridControl owner)
        {
            this.owner = owner;
        }

        public void AddRange(BaseView[] views)
        {
            foreach (BaseView view in views) Add(view);
        }

        protected override void InsertItem(int index, BaseView view)
        {
            base.InsertItem(index, view);
            view.GridControl = owner;
            if (owner.MainView == null) owner.MainView = view;
        }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
    }

    /// <summary>Puts columns and rows into a DataGridView (shared by GridControl and TreeList).</summary>
    internal static class GridPresenter
    {
        internal sealed class Column
        {
            internal readonly string FieldName, Caption, Format;
            internal readonly bool ReadOnly;
            internal readonly RepositoryItem Edit;

            internal Column(string fieldName, string caption, bool readOnly, string format, RepositoryItem edit)
            {
                FieldName = fieldName; Caption = caption; ReadOnly = readOnly; Format = format; Edit = edit;
            }
        }

        internal static void Show(DataGridView grid, object dataSource, IEnumerable<Column> columns, string sort)
        {
            grid.CellFormatting -= FormatLookUpCell;
            grid.CellFormatting += FormatLookUpCell;
            grid.DataSource = null;
            grid.Columns.Clear();
            foreach (Column column in columns)
            {
                DataGridViewColumn gridColumn;
                RepositoryItemLookUpEdit lookUp = column.Edit as RepositoryItemLookUpEdit;
                if (lookUp != null && lookUp.DataSource != null)
                {
                    DataGridViewComboBoxColumn comboColumn = new DataGridViewComboBoxColumn();
                    comboColumn.DataSource = lookUp.DataSource;
                    comboColumn.ValueMember = lookUp.ValueMember;
                    comboColumn.DisplayMember = lookUp.DisplayMember;
                    comboColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                    gridColumn = comboColumn;
                }
                else
                    gridColumn = new DataGridViewTextBoxColumn();
                gridColumn.Name = column.FieldName;
                gridColumn.DataPropertyName = column.FieldName;
                gridColumn.HeaderText = column.Caption;
                gridColumn.ReadOnly = column.ReadOnly || (column.Edit != null && column.Edit.ReadOnly);
                gridColumn.DefaultCellStyle.Format = column.Format;
                gridColumn.Tag = column.Edit;
                grid.Columns.Add(gridColumn);
            }
            grid.DataSource = Sorted(dataSource, sort);
        }

        /// <summary>Shows the DisplayMember of the lookup item whose ValueMember is the cell's value (Mono's combo-box
        /// cells show the value itself; where the cell has already put the text in, no item matches it).</summary>
        private static void FormatLookUpCell(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            DataGridViewComboBoxColumn column = e.ColumnIndex < 0 ? null : grid.Columns[e.ColumnIndex] as DataGridViewComboBoxColumn;
            if (column == null || column.DataSource == null || e.Value == null || e.Value == DBNull.Value) return;
            PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(column.DataSource);
            PropertyDescriptor valueProperty = properties.Find(column.ValueMember, true);
            PropertyDescriptor displayProperty = properties.Find(column.DisplayMember, true);
            if (valueProperty == null || displayProperty == null) return;
            foreach (object item in (System.Collections.IEnumerable)ListBindingHelper.GetList(column.DataSource))
            {
                if (Equals(valueProperty.GetValue(item), e.Value))
                {
                    e.Value = Convert.ToString(displayProperty.GetValue(item));
                    e.FormattingApplied = true;
                    return;
                }
            }
        }

        /// <summary>A view of the table in the given order; other sources as they are.</summary>
        private static object Sorted(object dataSource, string sort)
        {
            if (string.IsNullOrEmpty(sort)) return dataSource;
            DataView view = dataSource as DataView;
            if (view != null) return new DataView(view.Table, view.RowFilter, sort, view.RowStateFilter);
            DataTable table = dataSource as DataTable;
            if (table != null) return new DataView(table, "", sort, DataViewRowState.CurrentRows);
            return dataSource;
        }

        internal static DataRow GetDataRow(DataGridView grid, int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= grid.Rows.Count) return null;
            DataRowView rowView = grid.Rows[rowHandle].DataBoundItem as DataRowView;
            return rowView == null ? grid.Rows[rowHandle].DataBoundItem as DataRow : rowView.Row;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        private int initCount;

        public GridControl GridControl { get; set; }

        public string Name { get; set; }

        internal bool IsInitializing
        {
            get { return initCount > 0; }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0 && GridControl != null) GridControl.RefreshView();
        }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle; Column = column; Value = value;
        }

        public int RowHandle { get; private set; }
        public GridColumn Column { get; private set; }
        public object Value { get; private set; }
    }

    public abstract class ColumnView : BaseView
    {
        protected ColumnView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns { get; private set; }

        /// <summary>Visible columns (VisibleIndex &gt;= 0) in VisibleIndex order.</summary>
        public IList<GridColumn> VisibleColumns
        {
            get { return Columns.Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex).ToList(); }
        }

        private DataGridView Grid
        {
            get { return GridControl == null ? null : GridControl.Grid; }
        }

        public int FocusedRowHandle
        {
            get { return Grid == null || Grid.CurrentCell == null ? GridControlInvalidRowHandle : Grid.CurrentCell.RowIndex; }
        }

        public GridColumn FocusedColumn
        {
            get { return Grid == null || Grid.CurrentCell == null ? null : ColumnAt(Grid.CurrentCell.ColumnIndex); }
        }

        public int SelectedRowsCount
        {
            get { return GetSelectedRows().Length; }
        }

        public int[] GetSelectedRows()
        {
            if (Grid == null) return new int[0];
            return Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex)
                .Concat(Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)).Distinct().OrderBy(i => i).ToArray();
        }

        public DataRow GetDataRow(int rowHandle)
        {
            return Grid == null ? null : GridPresenter.GetDataRow(Grid, rowHandle);
        }

        public event SelectionChangedEventHandler SelectionChanged;
        public event CellValueChangedEventHandler CellValueChanged;
        public event KeyPressEventHandler KeyPress;
        public event CancelEventHandler ShowingEditor;

        internal const int GridControlInvalidRowHandle = int.MinValue;

        internal virtual GridColumn CreateColumn()
        {
            return new GridColumn();
        }

        private GridColumn ColumnAt(int columnIndex)
        {
            string fieldName = Grid.Columns[columnIndex].DataPropertyName;
            return Columns.FirstOrDefault(c => c.FieldName == fieldName);
        }

        internal void RaiseSelectionChanged()
        {
            if (SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, FocusedRowHandle));
        }

        internal void RaiseCellValueChanged(int rowHandle, int columnIndex)
        {
            if (CellValueChanged != null) CellValueChanged(this, new CellValueChangedEventArgs(rowHandle, ColumnAt(columnIndex), Grid.Rows[rowHandle].Cells[columnIndex].Value));
        }

        internal void RaiseKeyPress(KeyPressEventArgs e)
        {
            if (KeyPress != null) KeyPress(this, e);
        }

        /// <summary>Asks the ShowingEditor handlers and, for a lookup column, the lookup's QueryPopUp handlers; true cancels editing.</summary>
        internal bool RaiseShowingEditor(int columnIndex)
        {
            CancelEventArgs e = new CancelEventArgs();
            if (ShowingEditor != null) ShowingEditor(this, e);
            RepositoryItemLookUpEdit lookUp = Grid.Columns[columnIndex].Tag as RepositoryItemLookUpEdit;
            if (!e.Cancel && lookUp != null)
            {
                using (LookUpEdit editor = new LookUpEdit())
                {
                    editor.Properties.DataSource = lookUp.DataSource;
                    lookUp.RaiseQueryPopUp(editor, e);
                }
                DataGridViewComboBoxColumn comboColumn = Grid.Columns[columnIndex] as DataGridViewComboBoxColumn;
                if (comboColumn != null && lookUp.DataSource != null && !ReferenceEquals(comboColumn.DataSource, lookUp.DataSource))
                    comboColumn.DataSource = lookUp.DataSource;
            }
            return e.Cancel;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridState { Normal, Editing }

    public class GridOptionsBehavior
    {
        public GridOptionsBehavior() { Editable = true; }
        public bool Editable { get; set; }
        public bool AllowIncrementalSearch { get; set; }
    }

    public class GridOptionsDetail
    {
        public GridOptionsDetail() { EnableMasterViewMode = true; }
        public bool EnableMasterViewMode { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }

    public class GridView : ColumnView
    {
        public GridView()
        {
            OptionsBehavior = new GridOptionsBehavior();
            OptionsDetail = new GridOptionsDetail();
            OptionsSelection = new GridOptionsSelection();
        }

        public GridOptionsBehavior OptionsBehavior { get; private set; }
        public GridOptionsDetail OptionsDetail { get; private set; }
        public GridOptionsSelection OptionsSelection { get; private set; }

        public GridState State
        {
            get { return GridControl != null && GridControl.Grid.IsCurrentCellInEditMode ? GridState.Editing : GridState.Normal; }
        }
    }
}

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn
    {
        public GridBand OwnerBand { get; internal set; }
    }

    public class GridBand
    {
        public GridBand()
        {
            Columns = new GridBandColumnCollection(this);
        }

        public string Caption { get; set; }

        public GridBandColumnCollection Columns { get; private set; }
    }

    public class GridBandColumnCollection : Collection<BandedGridColumn>
    {
        private readonly GridBand band;

        internal GridBandColumnCollection(GridBand band)
        {
            this.band = band;
        }

        protected override void InsertItem(int index, BandedGridColumn column)
        {
            base.InsertItem(index, column);
            column.OwnerBand = band;
        }
    }

    public class GridBandCollection : Collection<GridBand>
    {
        public GridBand Add()
        {
            GridBand band = new GridBand();
            Add(band);
            return band;
        }
    }

    public class BandedGridView : GridView
    {
        public BandedGridView()
        {
            Bands = new GridBandCollection();
        }

        public GridBandCollection Bands { get; private set; }

        internal override GridColumn CreateColumn()
        {
            return new BandedGridColumn();
        }
    }

    public class AdvBandedGridView : BandedGridView
    {
    }
}

namespace DevExpress.XtraGrid.Views.Card
{
    public class CardView : ColumnView
    {
        /// <summary>Card caption: "{n}" stands for the value of the n-th column.</summary>
        public string CardCaptionFormat { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewColumn : GridColumn
    {
    }

    public class LayoutView : ColumnView
    {
        /// <summary>Card caption: "{n}" stands for the value of the n-th column.</summary>
        public string CardCaptionFormat { get; set; }

        internal override GridColumn CreateColumn()
        {
            return new LayoutViewColumn();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public OptionsColumn() { AllowEdit = true; }
        public bool AllowEdit { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class GridColumn
    {
        public GridColumn()
        {
            FieldName = "";
            Caption = "";
            VisibleIndex = -1;
            SortIndex = -1;
            GroupIndex = -1;
            OptionsColumn = new OptionsColumn();
            DisplayFormat = new FormatInfo();
        }

        public string FieldName { get; set; }
        public string Caption { get; set; }

        /// <summary>Position among the visible columns; negative hides the column.</summary>
        public int VisibleIndex { get; set; }

        public bool Visible
        {
            get { return VisibleIndex >= 0; }
            set
            {
                if (!value) VisibleIndex = -1;
                else if (VisibleIndex < 0) VisibleIndex = View == null ? 0 : View.VisibleColumns.Count;
            }
        }

        /// <summary>Order of sorting, -1 when the column does not sort.</summary>
        public int SortIndex { get; set; }

        /// <summary>Grouping level, -1 when the column does not group.</summary>
        public int GroupIndex { get; set; }

        public OptionsColumn OptionsColumn { get; private set; }
        public FormatInfo DisplayFormat { get; private set; }
        public RepositoryItem ColumnEdit { get; set; }
        public ColumnView View { get; internal set; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly ColumnView view;

        internal GridColumnCollection(ColumnView view)
        {
            this.view = view;
        }

        public GridColumn this[string fieldName]
        {
            get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
        }

        /// <summary>Creates a (hidden) column of the view's kind and adds it.</summary>
        public GridColumn Add()
        {
            GridColumn column = view.CreateColumn();
            Add(column);
            return column;
        }

        protected override void InsertItem(int index, GridColumn column)
        {
            base.InsertItem(index, column);
            column.View = view;
        }
    }
}

namespace DevExpress.Data
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow)
        {
            Action = action; ControllerRow = controllerRow;
        }

        public CollectionChangeAction Action { get; private set; }
        public int ControllerRow { get; private set; }
    }
}

// Stand-in for DevExpress XtraTreeList (WinForms): TreeList and its columns. Only the members that 008 calls.
// A TreeList shows its visible columns (VisibleIndex order) and the rows of its data source through a WinForms
// DataGridView, as GridControl does; PreviewFieldName's value is the rows' tool-tip text.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
    public class TreeList : UserControl, ISupportInitialize
    {
        private readonly DataGridView grid = new DataGridView();
        private object dataSource;
        private int initCount;

        public TreeList()
        {
            grid.Dock = DockStyle.Fill;
            grid.AutoGenerateColumns = false;
            grid.AllowUserToAddRows = false;
            grid.CellToolTipTextNeeded += (s, e) =>
            {
                if (e.RowIndex < 0 || string.IsNullOrEmpty(PreviewFieldName)) return;
                System.Data.DataRow row = GridPresenter.GetDataRow(grid, e.RowIndex);
                if (row != null && row.Table.Columns.Contains(PreviewFieldName)) e.ToolTipText = Convert.ToString(row[PreviewFieldName]);
            };
            Controls.Add(grid);
            Columns = new TreeListColumnCollection();
        }

        public TreeListColumnCollection Columns { get; private set; }

        /// <summary>The field whose text is shown as each node's preview.</summary>
        public string PreviewFieldName { get; set; }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; RefreshView(); }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0) initCount--;
            RefreshView();
        }

        private void RefreshView()
        {
            if (initCount > 0) return;
            GridPresenter.Show(grid, dataSource, Columns.Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex)
                .Select(c => new GridPresenter.Column(c.FieldName, c.Caption, !c.OptionsColumn.AllowEdit, "", c.ColumnEdit)), "");
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn
    {
        public TreeListOptionsColumn() { AllowEdit = true; }
        public bool AllowEdit { get; set; }
    }

    public class TreeListColumn
    {
        public TreeListColumn()
        {
            FieldName = "";
            Caption = "";
            VisibleIndex = -1;
            OptionsColumn = new TreeListOptionsColumn();
        }

        public string FieldName { get; set; }
        public string Caption { get; set; }

        /// <summary>Position among the visible columns; negative hides the column.</summary>
        public int VisibleIndex { get; set; }

        public TreeListOptionsColumn OptionsColumn { get; private set; }
        public RepositoryItem ColumnEdit { get; set; }
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        public TreeListColumn Add()
        {
            TreeListColumn column = new TreeListColumn();
            Add(column);
            return column;
        }
    }
}

// Stand-in for DevExpress ASP.NET (ASPxGridView, its data columns, DateEditProperties). Only the members that 009
// and 015's TController name. An ASPxGridView renders through an inner System.Web GridView: each data column
// becomes a BoundField (in VisibleIndex order, then in the order added), a date column formats its values with
// PropertiesDateEdit.DisplayFormatString, and rows of a DataTable/DataView source are ordered by the grouped columns.
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;

namespace DevExpress.Web.ASPxGridView
{
    public class ASPxGridView : WebControl, INamingContainer
    {
        private readonly GridView grid = new GridView();

        public ASPxGridView()
        {
            AutoGenerateColumns = true;
            Columns = new GridViewColumnCollection();
        }

        public bool AutoGenerateColumns { get; set; }

        public GridViewColumnCollection Columns { get; private set; }

        public object DataSource { get; set; }

        public override void DataBind()
        {
            EnsureChildControls();
            grid.AutoGenerateColumns = AutoGenerateColumns;
            grid.Columns.Clear();
            foreach (GridViewColumn column in Columns.Where(c => c.Visible).Select((c, i) => new { c, i })
                .OrderBy(x => x.c.VisibleIndex < 0 ? int.MaxValue : x.c.VisibleIndex).ThenBy(x => x.i).Select(x => x.c))
                grid.Columns.Add(column.CreateField());
            grid.DataSource = Grouped(DataSource);
            grid.DataBind();
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            Controls.Add(grid);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>Rows of a table ordered by the grouped columns (GroupIndex order); other sources as they are.</summary>
        private object Grouped(object dataSource)
        {
            string sort = string.Join(",", Columns.OfType<GridViewDataColumn>().Where(c => c.GroupIndex >= 0)
                .OrderBy(c => c.GroupIndex).Select(c => "[" + c.FieldName + "]").ToArray());
            if (sort == "") return dataSource;
            DataView view = dataSource as DataView;
            if (view != null) return new DataView(view.Table, view.RowFilter, sort, view.RowStateFilter);
            DataTable table = dataSource as DataTable;
            if (table != null) return new DataView(table, "", sort, DataViewRowState.CurrentRows);
            return dataSource;
        }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
    }

    public abstract class GridViewColumn
    {
        protected GridViewColumn()
        {
            Caption = "";
            Visible = true;
            VisibleIndex = -1;
        }

        public string Caption { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }

        /// <summary>The GridView field that renders this column.</summary>
        internal abstract DataControlField CreateField();
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public GridViewDataColumn()
        {
            FieldName = "";
            GroupIndex = -1;
        }

        public GridViewDataColumn(string fieldName, string caption) : this()
        {
            FieldName = fieldName;
            Caption = caption;
        }

        public string FieldName { get; set; }

        /// <summary>Grouping level, -1 when the column does not group.</summary>
        public int GroupIndex { get; set; }

        internal override DataControlField CreateField()
        {
            BoundField field = new BoundField();
            field.DataField = FieldName;
            field.HeaderText = Caption;
            return field;
        }
    }

    public class GridViewDataDateColumn : GridViewDataColumn
    {
        public GridViewDataDateColumn()
        {
            PropertiesDateEdit = new DateEditProperties();
        }

        public DateEditProperties PropertiesDateEdit { get; private set; }

        internal override DataControlField CreateField()
        {
            BoundField field = (BoundField)base.CreateField();
            if (!string.IsNullOrEmpty(PropertiesDateEdit.DisplayFormatString))
            {
                field.DataFormatString = "{0:" + PropertiesDateEdit.DisplayFormatString + "}";
                field.HtmlEncodeFormatString = true;
            }
            return field;
        }
    }
}

namespace DevExpress.Web.ASPxEditors
{
    public class DateEditProperties
    {
        /// <summary>.NET format of the shown date (e.g. "dd.MM.yyyy").</summary>
        public string DisplayFormatString { get; set; }
    }
}

// Stand-in for DevExpress ASP.NET ASPxGridView (DevExpress.Web.ASPxGridView): the grid, its data, text, date,
// hyperlink and combo-box columns, group summaries, the detail-row template and the events that 009, 015, the 031
// lesson pickers and 032's ModuleReport use. The grid renders through System.Web's own Table/TableRow/TableCell/
// HyperLink controls (GridView has no place for group and detail rows):
// - columns: the visible ones in VisibleIndex order; with AutoGenerateColumns and no columns, one per field;
// - rows ordered by the grouped columns (GroupIndex order, each by its SortOrder) and then by the sorted ones;
//   a group row ("Caption: value (summary)") opens each group, indented as DevExpress does; grouped columns are
//   not shown in data rows;
// - visible indices count group and data rows, as DevExpress does; GetDataRow(visibleIndex) answers for data rows;
// - each data cell's text goes through CustomColumnDisplayText; a text the handler sets is written as HTML (the
//   pickers put links there), a field's own text is encoded;
// - HtmlRowPrepared is raised for every row made, with its TableRow; the detail template is instantiated under each
//   data row (shown expanded) in a GridViewDetailRowTemplateContainer, which is then data-bound;
// - paging (on by default, PageSize 10, as in DevExpress) counts visible rows; the page index travels in a hidden
//   field named after the grid, so it holds without view state; the pager posts back "PAGE|n".
// Interactive features (client-side grouping, filter rows, header filters, focus, selection) are not made: their
// settings are kept and do nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;

namespace DevExpress.Web.ASPxGridView
{
    public class ASPxGridView : WebControl, INamingContainer, IPostBackDataHandler, IPostBackEventHandler
    {
        private object dataSource;
        private List<VisibleRow> rows;
        private bool built;
        private int pageIndex;

        public ASPxGridView()
        {
            AutoGenerateColumns = true;
            Columns = new GridViewColumnCollection();
            GroupSummary = new ASPxSummaryItemCollection();
            Settings = new ASPxGridViewSettings();
            SettingsBehavior = new ASPxGridViewBehaviorSettings();
            SettingsPager = new ASPxGridViewPagerSettings();
            SettingsDetail = new ASPxGridViewDetailSettings();
            Styles = new GridViewStyles();
            Templates = new GridViewTemplates();
            KeyFieldName = "";
        }

        public bool AutoGenerateColumns { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewColumnCollection Columns { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxSummaryItemCollection GroupSummary { get; }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; rows = null; }
        }

        /// <summary>ID of a data source control (e.g. an ObjectDataSource) the grid selects its rows from.</summary>
        public string DataSourceID { get; set; }

        public string KeyFieldName { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewSettings Settings { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewBehaviorSettings SettingsBehavior { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewPagerSettings SettingsPager { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewDetailSettings SettingsDetail { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewStyles Styles { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewTemplates Templates { get; }

        public int PageIndex
        {
            get { return pageIndex; }
            set { if (pageIndex != value) { pageIndex = value; built = false; } }
        }

        /// <summary>Raised for each data cell and group value shown; its DisplayText is what the cell shows.</summary>
        public event ASPxGridViewColumnDisplayTextEventHandler CustomColumnDisplayText;

        /// <summary>Raised for each row made, with the TableRow that renders it.</summary>
        public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;

        /// <summary>Raised when detail rows are expanded or collapsed; here they are always expanded.</summary>
        public event EventHandler DetailsChanged;

        public int GroupCount
        {
            get { return Columns.OfType<GridViewDataColumn>().Count(c => c.GroupIndex >= 0); }
        }

        /// <summary>Groups by the column (as the innermost level); returns its group index.</summary>
        public int GroupBy(GridViewColumn column)
        {
            GridViewDataColumn data = (GridViewDataColumn)column;
            if (data.GroupIndex < 0) data.GroupIndex = GroupCount;
            rows = null;
            return data.GroupIndex;
        }

        public ColumnSortOrder SortBy(GridViewColumn column, ColumnSortOrder value)
        {
            GridViewDataColumn data = (GridViewDataColumn)column;
            if (value != ColumnSortOrder.None && data.SortIndex < 0)
                data.SortIndex = Columns.OfType<GridViewDataColumn>().Count(c => c.SortIndex >= 0);
            if (value == ColumnSortOrder.None) data.SortIndex = -1;
            data.SortOrder = value;
            rows = null;
            return value;
        }

        /// <summary>The DataRow shown at the visible index (null for group rows and other sources).</summary>
        public DataRow GetDataRow(int visibleIndex)
        {
            List<VisibleRow> list = VisibleRows;
            if (visibleIndex < 0 || visibleIndex >= list.Count || list[visibleIndex].Type != GridViewRowType.Data) return null;
            DataRowView view = list[visibleIndex].Item as DataRowView;
            return view != null ? view.Row : list[visibleIndex].Item as DataRow;
        }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            if (!string.IsNullOrEmpty(DataSourceID)) DataSource = WebHelper.Select(this, DataSourceID);
            rows = null;
            if (AutoGenerateColumns && Columns.Count == 0) GenerateColumns();
            Build();
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!built && (DataSource != null || !string.IsNullOrEmpty(DataSourceID)))
            {
                if (DataSource == null) DataBind();
                else Build();
            }
            WebHelper.PostBack(this, "");
            base.OnPreRender(e);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // the control's own style (CssClass, Width…) is on the grid's table, as DevExpress renders it
            if (ID != null) writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, PageIndex.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            base.RenderContents(writer);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int index;
            if (int.TryParse(postCollection[postDataKey], NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                PageIndex = index;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            int index;
            if (eventArgument != null && eventArgument.StartsWith("PAGE|")
                && int.TryParse(eventArgument.Substring(5), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                PageIndex = index;
        }

        private List<VisibleRow> VisibleRows
        {
            get { return rows ?? (rows = MakeRows()); }
        }

        private List<GridViewDataColumn> GroupedColumns
        {
            get { return Columns.OfType<GridViewDataColumn>().Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList(); }
        }

        /// <summary>Columns shown in data rows: visible, not grouped, in VisibleIndex order (then as added).</summary>
        private List<GridViewColumn> ShownColumns
        {
            get
            {
                return Columns.Select((c, i) => new { c, i })
                    .Where(x => x.c.Visible && !(x.c is GridViewDataColumn && ((GridViewDataColumn)x.c).GroupIndex >= 0))
                    .OrderBy(x => x.c.VisibleIndex < 0 ? int.MaxValue : x.c.VisibleIndex).ThenBy(x => x.i)
                    .Select(x => x.c).ToList();
            }
        }

        private void GenerateColumns()
        {
            object source = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
            PropertyDescriptorCollection fields = source is ITypedList ? ((ITypedList)source).GetItemProperties(null)
                : Items(DataSource).Select(item => TypeDescriptor.GetProperties(item)).FirstOrDefault();
            if (fields == null) return;
            foreach (PropertyDescriptor field in fields)
            {
                GridViewDataColumn column = field.PropertyType == typeof(DateTime) || field.PropertyType == typeof(DateTime?)
                    ? new GridViewDataDateColumn() : (GridViewDataColumn)new GridViewDataTextColumn();
                column.FieldName = field.Name;
                Columns.Add(column);
            }
        }

        private static List<object> Items(object source)
        {
            if (source is IListSource) source = ((IListSource)source).GetList();
            IEnumerable items = source as IEnumerable;
            return items == null ? new List<object>() : items.Cast<object>().ToList();
        }

        /// <summary>Group rows and data rows in the order shown, over all pages.</summary>
        private List<VisibleRow> MakeRows()
        {
            List<GridViewDataColumn> groups = GroupedColumns;
            List<GridViewDataColumn> sorts = Columns.OfType<GridViewDataColumn>()
                .Where(c => c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None)
                .OrderBy(c => c.SortIndex < 0 ? int.MaxValue : c.SortIndex).ToList();
            IEnumerable<object> items = Items(DataSource);
            IOrderedEnumerable<object> ordered = null;
            foreach (var key in groups.Select(c => new { c, desc = c.SortOrder == ColumnSortOrder.Descending })
                .Concat(sorts.Select(c => new { c, desc = c.SortOrder == ColumnSortOrder.Descending })))
            {
                string field = key.c.FieldName;
                Func<object, object> value = item => WebHelper.GetFieldValue(item, field);
                if (ordered == null)
                    ordered = key.desc ? items.OrderByDescending(value, ValueComparer.Instance) : items.OrderBy(value, ValueComparer.Instance);
                else
                    ordered = key.desc ? ordered.ThenByDescending(value, ValueComparer.Instance) : ordered.ThenBy(value, ValueComparer.Instance);
            }
            if (ordered != null) items = ordered;

            List<VisibleRow> list = new List<VisibleRow>();
            VisibleRow[] open = new VisibleRow[groups.Count];
            foreach (object item in items)
            {
                int level = 0;
                while (level < groups.Count && open[level] != null
                       && ValueComparer.Instance.Compare(open[level].GroupValue, WebHelper.GetFieldValue(item, groups[level].FieldName)) == 0)
                    level++;
                for (; level < groups.Count; level++)
                {
                    open[level] = new VisibleRow { Type = GridViewRowType.Group, Level = level, Item = item, Column = groups[level],
                        GroupValue = WebHelper.GetFieldValue(item, groups[level].FieldName), VisibleIndex = list.Count };
                    list.Add(open[level]);
                    for (int deeper = level + 1; deeper < groups.Count; deeper++) open[deeper] = null;
                }
                foreach (VisibleRow group in open) group.GroupItems.Add(item);
                list.Add(new VisibleRow { Type = GridViewRowType.Data, Level = groups.Count, Item = item, VisibleIndex = list.Count });
            }
            return list;
        }

        /// <summary>Makes the table of the current page (rows, cells, detail templates) under this control.</summary>
        private void Build()
        {
            built = true;
            Controls.Clear();
            List<VisibleRow> list = VisibleRows;
            List<GridViewDataColumn> groups = GroupedColumns;
            List<GridViewColumn> shown = ShownColumns;
            int width = groups.Count + shown.Count;

            if (Settings.ShowGroupPanel && groups.Count > 0)
            {
                Panel panel = new Panel();
                panel.ApplyStyle(Styles.GroupPanel);
                Styles.GroupPanel.ApplyWrap(panel);
                panel.Controls.Add(new LiteralControl(string.Join(" › ", groups.Select(c => HttpUtility.HtmlEncode(c.HeaderText)).ToArray())));
                Controls.Add(panel);
            }

            Table table = new Table { ID = "DXMainTable", CellSpacing = 0 };
            table.ApplyStyle(ControlStyle);
            Controls.Add(table);

            TableRow header = new TableRow { TableSection = TableRowSection.TableHeader };
            header.ApplyStyle(Styles.HeaderPanel);
            Styles.HeaderPanel.ApplyWrap(header);
            Indent(header, groups.Count, true);
            foreach (GridViewColumn column in shown)
                header.Cells.Add(new TableHeaderCell { Text = HttpUtility.HtmlEncode(column.HeaderText) });
            table.Rows.Add(header);

            bool paged = SettingsPager.Mode == GridViewPagerMode.ShowPager && SettingsPager.PageSize > 0;
            int pageCount = paged ? Math.Max(1, (list.Count + SettingsPager.PageSize - 1) / SettingsPager.PageSize) : 1;
            pageIndex = Math.Max(0, Math.Min(pageIndex, pageCount - 1));
            int first = paged ? pageIndex * SettingsPager.PageSize : 0;
            int last = paged ? Math.Min(list.Count, first + SettingsPager.PageSize) : list.Count;

            if (list.Count == 0)
            {
                TableRow empty = new TableRow();
                empty.Cells.Add(new TableCell { ColumnSpan = Math.Max(1, width), Text = "No data to display" });
                table.Rows.Add(empty);
                OnHtmlRowPrepared(new ASPxGridViewTableRowEventArgs(this, GridViewRowType.EmptyDataRow, -1, null, empty));
            }
            else if (first < last && list[first].Level > 0)
            {
                // the page starts inside groups: their rows are shown again above it
                for (int level = 0; level < list[first].Level; level++)
                {
                    VisibleRow group = list.Take(first).Last(r => r.Type == GridViewRowType.Group && r.Level == level);
                    table.Rows.Add(GroupRow(group, width));
                }
            }

            int dataRowNumber = 0;
            for (int i = first; i < last; i++)
            {
                VisibleRow row = list[i];
                if (row.Type == GridViewRowType.Group)
                {
                    table.Rows.Add(GroupRow(row, width));
                    continue;
                }
                TableRow tr = new TableRow();
                tr.ApplyStyle(Styles.Row);
                Styles.Row.ApplyWrap(tr);
                if (dataRowNumber++ % 2 == 1)
                {
                    tr.ApplyStyle(Styles.AlternatingRow);
                    Styles.AlternatingRow.ApplyWrap(tr);
                }
                Indent(tr, groups.Count, false);
                foreach (GridViewColumn column in shown)
                    tr.Cells.Add(DataCell(column, row));
                table.Rows.Add(tr);
                OnHtmlRowPrepared(new ASPxGridViewTableRowEventArgs(this, GridViewRowType.Data, row.VisibleIndex, row.Item, tr));

                if (SettingsDetail.ShowDetailRow && Templates.DetailRow != null)
                {
                    TableRow detail = new TableRow();
                    Indent(detail, groups.Count, false);
                    TableCell cell = new TableCell { ColumnSpan = Math.Max(1, shown.Count) };
                    detail.Cells.Add(cell);
                    table.Rows.Add(detail);
                    GridViewDetailRowTemplateContainer container = new GridViewDetailRowTemplateContainer(this, row.Item, row.VisibleIndex);
                    cell.Controls.Add(container);
                    Templates.DetailRow.InstantiateIn(container);
                    container.DataBind();
                    OnHtmlRowPrepared(new ASPxGridViewTableRowEventArgs(this, GridViewRowType.Detail, row.VisibleIndex, row.Item, detail));
                }
            }

            if (pageCount > 1)
            {
                TableRow pager = new TableRow { TableSection = TableRowSection.TableFooter };
                TableCell cell = new TableCell { ColumnSpan = Math.Max(1, width) };
                pager.Cells.Add(cell);
                if (pageIndex > 0) cell.Controls.Add(PageLink("«", pageIndex - 1));
                for (int p = 0; p < pageCount; p++)
                {
                    if (p == pageIndex) cell.Controls.Add(new LiteralControl(" <b>" + (p + 1) + "</b> "));
                    else cell.Controls.Add(PageLink((p + 1).ToString(CultureInfo.InvariantCulture), p));
                }
                if (pageIndex < pageCount - 1) cell.Controls.Add(PageLink("»", pageIndex + 1));
                table.Rows.Add(pager);
            }
        }

        private static void Indent(TableRow row, int count, bool header)
        {
            for (int i = 0; i < count; i++)
            {
                TableCell cell = header ? new TableHeaderCell() : new TableCell();
                cell.Style["width"] = "1.5em";
                row.Cells.Add(cell);
            }
        }

        private TableRow GroupRow(VisibleRow group, int width)
        {
            TableRow tr = new TableRow();
            tr.ApplyStyle(Styles.GroupRow);
            Styles.GroupRow.ApplyWrap(tr);
            Indent(tr, group.Level, false);
            string text = HttpUtility.HtmlEncode(group.Column.HeaderText) + ": " + DisplayText(group.Column, group, group.GroupValue);
            string summary = string.Join(", ", GroupSummary.Select(s => s.GetText(group.GroupItems)).Where(s => s != null).ToArray());
            if (summary != "") text += " (" + HttpUtility.HtmlEncode(summary) + ")";
            tr.Cells.Add(new TableCell { ColumnSpan = Math.Max(1, width - group.Level), Text = text });
            OnHtmlRowPrepared(new ASPxGridViewTableRowEventArgs(this, GridViewRowType.Group, group.VisibleIndex, group.Item, tr));
            return tr;
        }

        private TableCell DataCell(GridViewColumn column, VisibleRow row)
        {
            TableCell cell = new TableCell();
            GridViewDataColumn data = column as GridViewDataColumn;
            if (data == null) return cell;
            object value = WebHelper.GetFieldValue(row.Item, data.FieldName);
            string text = DisplayText(data, row, value);
            GridViewDataHyperLinkColumn link = data as GridViewDataHyperLinkColumn;
            string url = link == null ? null : link.PropertiesHyperLinkEdit.NavigateUrl(value);
            if (string.IsNullOrEmpty(url))
                cell.Text = text;
            else
            {
                HyperLink hyperLink = new HyperLink { NavigateUrl = url, Text = text };
                if (!string.IsNullOrEmpty(link.PropertiesHyperLinkEdit.Target)) hyperLink.Target = link.PropertiesHyperLinkEdit.Target;
                cell.Controls.Add(hyperLink);
            }
            return cell;
        }

        /// <summary>HTML of a value as the column shows it, after CustomColumnDisplayText.</summary>
        private string DisplayText(GridViewDataColumn column, VisibleRow row, object value)
        {
            if (value == DBNull.Value) value = null;
            string text = column.FormatValue(value, row.Item);
            ASPxGridViewColumnDisplayTextEventArgs args = new ASPxGridViewColumnDisplayTextEventArgs(this, column, row.VisibleIndex, row.Item, value, text);
            if (CustomColumnDisplayText != null) CustomColumnDisplayText(this, args);
            return args.DisplayText == text ? HttpUtility.HtmlEncode(text) : args.DisplayText;
        }

        private HyperLink PageLink(string text, int page)
        {
            return new HyperLink { Text = " " + HttpUtility.HtmlEncode(text) + " ",
                NavigateUrl = "javascript:" + WebHelper.PostBack(this, "PAGE|" + page.ToString(CultureInfo.InvariantCulture)) };
        }

        private void OnHtmlRowPrepared(ASPxGridViewTableRowEventArgs e)
        {
            if (HtmlRowPrepared != null) HtmlRowPrepared(this, e);
        }

        /// <summary>Orders values as DevExpress does: empty first, then by their own comparison (text when types differ).</summary>
        private class ValueComparer : IComparer<object>
        {
            internal static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == DBNull.Value) x = null;
                if (y == DBNull.Value) y = null;
                if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
                if (x.GetType() == y.GetType() && x is IComparable) return ((IComparable)x).CompareTo(y);
                if (x is IConvertible && y is IConvertible && !(x is string) && !(y is string))
                {
                    try { return Convert.ToDecimal(x, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(y, CultureInfo.InvariantCulture)); }
                    catch (Exception) { }
                }
                return string.CompareOrdinal(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture));
            }
        }

        private class VisibleRow
        {
            public GridViewRowType Type;
            public int Level;
            public int VisibleIndex;
            public object Item;
            public GridViewDataColumn Column;
            public object GroupValue;
            public readonly List<object> GroupItems = new List<object>();
        }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
        /// <summary>The column with that name, field name or caption, as DevExpress looks it up.</summary>
        public GridViewColumn this[string name]
        {
            get
            {
                return this.FirstOrDefault(c => c.Name == name)
                    ?? this.OfType<GridViewDataColumn>().FirstOrDefault(c => c.FieldName == name)
                    ?? this.FirstOrDefault(c => c.Caption == name);
            }
        }

        public void AddRange(GridViewColumn[] columns)
        {
            foreach (GridViewColumn column in columns) Add(column);
        }

        protected override void InsertItem(int index, GridViewColumn item)
        {
            base.InsertItem(index, item);
            item.Collection = this;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Collection = null;
            base.RemoveItem(index);
        }
    }

    public abstract class GridViewColumn
    {
        private int index;

        protected GridViewColumn()
        {
            Caption = "";
            Name = "";
            Visible = true;
            VisibleIndex = -1;
        }

        public string Caption { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }

        /// <summary>Position in the grid's column collection; setting it moves the column.</summary>
        public int Index
        {
            get { return Collection != null ? Collection.IndexOf(this) : index; }
            set
            {
                index = value;
                if (Collection == null || Collection.IndexOf(this) == value) return;
                GridViewColumnCollection owner = Collection;
                owner.Remove(this);
                owner.Insert(Math.Max(0, Math.Min(value, owner.Count)), this);
            }
        }

        internal GridViewColumnCollection Collection { get; set; }

        /// <summary>The header's text: the caption, or the field name split into words.</summary>
        internal virtual string HeaderText
        {
            get { return Caption; }
        }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public GridViewDataColumn()
        {
            FieldName = "";
            GroupIndex = -1;
            SortIndex = -1;
            Settings = new GridViewDataColumnSettings();
        }

        public GridViewDataColumn(string fieldName, string caption) : this()
        {
            FieldName = fieldName;
            Caption = caption;
        }

        public string FieldName { get; set; }

        /// <summary>Grouping level, -1 when the column does not group.</summary>
        public int GroupIndex { get; set; }

        public ColumnSortOrder SortOrder { get; set; }

        public int SortIndex { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewDataColumnSettings Settings { get; }

        internal override string HeaderText
        {
            get { return Caption != "" ? Caption : Regex.Replace(FieldName ?? "", "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " "); }
        }

        /// <summary>The plain text of a cell's value (before CustomColumnDisplayText).</summary>
        internal virtual string FormatValue(object value, object item)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    public class GridViewDataTextColumn : GridViewDataColumn
    {
    }

    public class GridViewDataDateColumn : GridViewDataColumn
    {
        public GridViewDataDateColumn()
        {
            PropertiesDateEdit = new DateEditProperties();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DateEditProperties PropertiesDateEdit { get; }

        internal override string FormatValue(object value, object item)
        {
            if (!(value is DateTime)) return base.FormatValue(value, item);
            return ((DateTime)value).ToString(string.IsNullOrEmpty(PropertiesDateEdit.DisplayFormatString) ? "d" : PropertiesDateEdit.DisplayFormatString,
                CultureInfo.CurrentCulture);
        }
    }

    /// <summary>A column of links: the value (formatted by NavigateUrlFormatString) is the address.</summary>
    public class GridViewDataHyperLinkColumn : GridViewDataColumn
    {
        public GridViewDataHyperLinkColumn()
        {
            PropertiesHyperLinkEdit = new HyperLinkProperties();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public HyperLinkProperties PropertiesHyperLinkEdit { get; }

        internal override string FormatValue(object value, object item)
        {
            HyperLinkProperties p = PropertiesHyperLinkEdit;
            object text = string.IsNullOrEmpty(p.TextField) ? value : WebHelper.GetFieldValue(item, p.TextField);
            if (text == DBNull.Value) text = null;
            if (text != null && !string.IsNullOrEmpty(p.TextFormatString))
                return string.Format(CultureInfo.CurrentCulture, p.TextFormatString, text);
            return base.FormatValue(text, item);
        }
    }

    /// <summary>A column whose cells show the text of the combo-box item whose value is the cell's value.</summary>
    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        public GridViewDataComboBoxColumn()
        {
            PropertiesComboBox = new ComboBoxProperties();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ComboBoxProperties PropertiesComboBox { get; }

        internal override string FormatValue(object value, object item)
        {
            return value == null ? "" : PropertiesComboBox.TextOf(value);
        }
    }

    public class GridViewDataColumnSettings
    {
        public ColumnFilterMode FilterMode { get; set; }
    }

    public enum ColumnFilterMode { Value, DisplayText }

    public enum GridViewRowType { Data, Group, Preview, Detail, InlineEdit, EditForm, EditingErrorRow, Footer, GroupFooter, Filter, EmptyDataRow }

    public enum GridViewPagerMode { ShowAllRecords, ShowPager }

    public class ASPxGridViewSettings
    {
        /// <summary>Shows the grouped columns' captions above the grid.</summary>
        public bool ShowGroupPanel { get; set; }
        public bool ShowHeaderFilterButton { get; set; }
        public bool ShowFilterRow { get; set; }
        public bool ShowFilterRowMenu { get; set; }
    }

    public class ASPxGridViewBehaviorSettings
    {
        public bool AllowGroup { get; set; }
        public bool AllowMultiSelection { get; set; }
        public bool AllowFocusedRow { get; set; }
        public bool ProcessSelectionChangedOnServer { get; set; }
    }

    public class ASPxGridViewPagerSettings
    {
        public ASPxGridViewPagerSettings()
        {
            Mode = GridViewPagerMode.ShowPager;
            PageSize = 10;
        }

        public GridViewPagerMode Mode { get; set; }
        public int PageSize { get; set; }
    }

    public class ASPxGridViewDetailSettings
    {
        /// <summary>Shows Templates.DetailRow under each data row.</summary>
        public bool ShowDetailRow { get; set; }
    }

    public class GridViewStyles
    {
        public GridViewStyles()
        {
            Row = new AppearanceStyle();
            AlternatingRow = new AppearanceStyle();
            GroupRow = new AppearanceStyle();
            GroupPanel = new AppearanceStyle();
            HeaderPanel = new AppearanceStyle();
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AppearanceStyle Row { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AppearanceStyle AlternatingRow { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AppearanceStyle GroupRow { get; }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AppearanceStyle GroupPanel { get; }

        /// <summary>Style of the header row.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AppearanceStyle HeaderPanel { get; }
    }

    public class GridViewTemplates
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDetailRowTemplateContainer))]
        public ITemplate DetailRow { get; set; }
    }

    /// <summary>The control the detail template is instantiated in: one per data row.</summary>
    public class GridViewDetailRowTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        internal GridViewDetailRowTemplateContainer(ASPxGridView grid, object dataItem, int visibleIndex)
        {
            Grid = grid;
            DataItem = dataItem;
            VisibleIndex = visibleIndex;
            ID = "dxdt" + visibleIndex.ToString(CultureInfo.InvariantCulture);
        }

        public ASPxGridView Grid { get; private set; }
        public object DataItem { get; private set; }
        public int VisibleIndex { get; private set; }

        public object KeyValue
        {
            get { return WebHelper.GetFieldValue(DataItem, Grid.KeyFieldName); }
        }

        int IDataItemContainer.DataItemIndex
        {
            get { return VisibleIndex; }
        }

        int IDataItemContainer.DisplayIndex
        {
            get { return VisibleIndex; }
        }
    }

    public class ASPxSummaryItemCollection : Collection<ASPxSummaryItem>
    {
    }

    /// <summary>A group summary: its text is added to each group row.</summary>
    public class ASPxSummaryItem
    {
        public ASPxSummaryItem()
        {
            FieldName = "";
            ShowInColumn = "";
            DisplayFormat = "";
        }

        public string FieldName { get; set; }
        public string ShowInColumn { get; set; }
        public SummaryItemType SummaryType { get; set; }

        /// <summary>Format of the summary text ({0} is the value); DevExpress's own by default.</summary>
        public string DisplayFormat { get; set; }

        /// <summary>The summary's text over the rows, or null when it has no value (e.g. the average of texts).</summary>
        internal string GetText(IEnumerable<object> items)
        {
            List<object> values = items.Select(i => WebHelper.GetFieldValue(i, FieldName)).Where(v => v != null && v != DBNull.Value).ToList();
            List<decimal> numbers = values.Where(v => v is IConvertible && !(v is string) && !(v is DateTime) && !(v is bool))
                .Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)).ToList();
            object value;
            string format;
            switch (SummaryType)
            {
                case SummaryItemType.Count: value = items.Count(); format = "Count={0}"; break;
                case SummaryItemType.Sum: value = numbers.Count > 0 ? (object)numbers.Sum() : null; format = "Sum={0}"; break;
                case SummaryItemType.Average: value = numbers.Count > 0 ? (object)numbers.Average() : null; format = "Avg={0}"; break;
                case SummaryItemType.Min: value = values.OrderBy(v => v, Comparer<object>.Default).FirstOrDefault(); format = "Min={0}"; break;
                case SummaryItemType.Max: value = values.OrderBy(v => v, Comparer<object>.Default).LastOrDefault(); format = "Max={0}"; break;
                default: return null;
            }
            if (value == null) return null;
            return string.Format(CultureInfo.CurrentCulture, DisplayFormat != "" ? DisplayFormat : format, value);
        }
    }

    public delegate void ASPxGridViewColumnDisplayTextEventHandler(object sender, ASPxGridViewColumnDisplayTextEventArgs e);

    public class ASPxGridViewColumnDisplayTextEventArgs : EventArgs
    {
        private readonly ASPxGridView grid;
        private readonly object item;

        internal ASPxGridViewColumnDisplayTextEventArgs(ASPxGridView grid, GridViewDataColumn column, int visibleRowIndex, object item,
            object value, string displayText)
        {
            this.grid = grid;
            this.item = item;
            Column = column;
            VisibleRowIndex = visibleRowIndex;
            Value = value;
            DisplayText = displayText;
        }

        public GridViewDataColumn Column { get; private set; }
        public int VisibleRowIndex { get; private set; }
        public object Value { get; private set; }

        /// <summary>The cell's text; a text set here is written as HTML.</summary>
        public string DisplayText { get; set; }

        public object GetFieldValue(string fieldName)
        {
            return WebHelper.GetFieldValue(item, fieldName);
        }
    }

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        private readonly object item;

        internal ASPxGridViewTableRowEventArgs(ASPxGridView grid, GridViewRowType rowType, int visibleIndex, object item, TableRow row)
        {
            this.item = item;
            RowType = rowType;
            VisibleIndex = visibleIndex;
            Row = row;
            KeyValue = WebHelper.GetFieldValue(item, grid.KeyFieldName);
        }

        public GridViewRowType RowType { get; private set; }
        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }

        /// <summary>The row as it will render; its cells can be changed.</summary>
        public TableRow Row { get; private set; }

        /// <summary>A field of the row (of a group row: of its first data row).</summary>
        public object GetValue(string fieldName)
        {
            return WebHelper.GetFieldValue(item, fieldName);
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

    public class HyperLinkProperties
    {
        /// <summary>Format of the address; {0} is the cell's value.</summary>
        public string NavigateUrlFormatString { get; set; }

        /// <summary>Field whose value is the link's text (the cell's value when empty).</summary>
        public string TextField { get; set; }

        /// <summary>Format of the link's text; {0} is the text's value.</summary>
        public string TextFormatString { get; set; }

        public string Target { get; set; }

        internal string NavigateUrl(object value)
        {
            if (value == null || value == DBNull.Value) return null;
            return string.IsNullOrEmpty(NavigateUrlFormatString) ? Convert.ToString(value, CultureInfo.InvariantCulture)
                : string.Format(CultureInfo.InvariantCulture, NavigateUrlFormatString, value);
        }
    }

    /// <summary>Items of a combo box: the rows of DataSource, ValueField and TextField naming their fields.</summary>
    public class ComboBoxProperties
    {
        public object DataSource { get; set; }
        public string ValueField { get; set; }
        public string TextField { get; set; }

        internal string TextOf(object value)
        {
            object source = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
            if (!(source is IEnumerable)) return "";
            string key = Convert.ToString(value, CultureInfo.InvariantCulture);
            foreach (object item in (IEnumerable)source)
            {
                object itemValue = WebHelper.GetFieldValue(item, ValueField);
                if (Equals(itemValue, value) || Convert.ToString(itemValue, CultureInfo.InvariantCulture) == key)
                    return Convert.ToString(WebHelper.GetFieldValue(item, TextField), CultureInfo.CurrentCulture);
            }
            return "";
        }
    }
}

namespace DevExpress.Web.ASPxClasses
{
    /// <summary>What the ASPx controls share: data source controls, field values, postback scripts.</summary>
    internal static class WebHelper
    {
        /// <summary>Rows that the data source control with that ID selects (looked up through the naming containers).</summary>
        internal static IEnumerable Select(Control owner, string id)
        {
            Control found = null;
            for (Control container = owner.NamingContainer; container != null && found == null; container = container.NamingContainer)
                found = container.FindControl(id);
            IDataSource source = found as IDataSource;
            if (source == null)
                throw new HttpException("The data source of '" + owner.ID + "' must be the ID of a data source control: '" + id + "' is not.");
            IEnumerable result = null;
            source.GetView("").Select(DataSourceSelectArguments.Empty, data => result = data);
            return result;
        }

        /// <summary>A field of a row: a DataRow's column or a property (a DataRowView's column).</summary>
        internal static object GetFieldValue(object item, string fieldName)
        {
            if (item == null || string.IsNullOrEmpty(fieldName)) return null;
            DataRow dataRow = item as DataRow;
            if (dataRow != null) return dataRow.Table.Columns.Contains(fieldName) ? dataRow[fieldName] : null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(item).Find(fieldName, true);
            return property == null ? null : property.GetValue(item);
        }

        /// <summary>Script that posts the argument back to the control (and makes the page hold __doPostBack).</summary>
        internal static string PostBack(Control control, string argument)
        {
            if (control.Page != null) return control.Page.ClientScript.GetPostBackEventReference(control, argument);
            return "__doPostBack('" + control.UniqueID + "','" + HttpUtility.JavaScriptStringEncode(argument) + "')";
        }
    }

    /// <summary>Style of a part of a control; Wrap False keeps its text on one line.</summary>
    public class AppearanceStyle : Style
    {
        public AppearanceStyle()
        {
            Wrap = DefaultBoolean.Default;
        }

        public DefaultBoolean Wrap { get; set; }

        internal void ApplyWrap(WebControl control)
        {
            if (Wrap != DefaultBoolean.Default) control.Style["white-space"] = Wrap == DefaultBoolean.True ? "normal" : "nowrap";
        }
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }

    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}

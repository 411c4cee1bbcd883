/*
 * Fills an ASP.NET GridView with one bound column per attribute view that is visible in view mode,
 * in the entity view's attribute order, and splits the width evenly between the columns.
 * GetDataSourceFromGrid hands back the grid's DataSource.
 */
using System;
using System.Web.UI.WebControls;

using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.DataAccess;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    public class TWebGridViewAdapter : TBaseGridAdapter<GridView>
    {
        public TWebGridViewAdapter(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
        }

        public TWebGridViewAdapter()
        {
        }

        protected override void BuildGridInternal(GridView gridControl, EGridWorkMode GridWorkMode, TEntityView entityView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entityView, "entityView");

            try
            {
                // Automatic columns are switched off and old columns cleared, so the grid shows
                // exactly the columns built here.
                gridControl.AutoGenerateColumns = false;
                gridControl.Columns.Clear();

                foreach (TAttributeView attrView
                    in entityView.GetAttributeViewsOrdered())
                {
                    if (attrView.IsVisibleView)
                    {
                        BoundField bf = new BoundField();
                        bf.DataField = attrView.AttributeRow.AppName;
                        bf.HeaderText = attrView.ShortName;
                        // A foreign-key attribute binds to the foreign key's AppName instead of
                        // its own.
                        if (attrView.AttributeRow.IsInForeignKey)
                        {
                            bf.DataField = attrView.AttributeRow.GetForeignKey().AppName;
                        }
                        gridControl.Columns.Add(bf);
                    }
                }

                foreach (BoundField bf in gridControl.Columns)
                {
                    // Integer division: three columns get "33%" each (99% in total) and seven get
                    // "14%". With no columns the loop body never runs, so the division is never
                    // reached.
                    bf.ControlStyle.Width = new Unit(string.Concat(100 / gridControl.Columns.Count, "%"));
                }
            }
            catch (Exception ex)
            {
                throw new TracedException(@"При построении грида типа 'System.Web.UI.WebControls.GridView' произошла ошибка.", ex);
            }
        }

        public override object GetDataSourceFromGrid(object gridControl)
        {
            return (gridControl as GridView).DataSource;
        }
    }
}

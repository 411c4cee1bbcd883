/*
 * Builds the columns of a DevExpress GridControl from an entity view's metadata. When the control
 * has no default view, a plain GridView is created. The view is wrapped in an adapter chosen by
 * its type, and that adapter receives the groups and columns. Foreign-key attributes get a lookup
 * editor whose list starts unfiltered and is reloaded on the first popup, filtered by the focused
 * row. The adapter's EndInit runs in a finally block while BeginInit is called inside
 * BuildGridView, so an overriding BuildGridView still has its adapter closed.
 */
using System;
using Campus.BaseEngine.Utils;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.MetaData.Data;

using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls.GridAdapter.ControlConfigurators;
using DevExpress.XtraTreeList;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.Utils;
using DevExpress.XtraLayout;
using System.ComponentModel;
using SOLMEVIO.WinUI.Forms;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    public class TDevExpressGridAdapter : TBaseGridAdapter<GridControl>
    {
        public TDevExpressGridAdapter(IServiceProvider serviceProvider) : base(serviceProvider) { }
        public TDevExpressGridAdapter() : base() { }

        protected override void BuildGridInternal(GridControl gridControl, EGridWorkMode GridWorkMode, TEntityView entityView)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");
            ParamMissedException.CheckParam(entityView, "entityView");

            // A control without a default view gets a new GridView added to its view collection,
            // and that new view is the one built.
            BaseView gridView = gridControl.DefaultView;
            if (gridView == null)
            {
                gridControl.ViewCollection.Add(gridView = new GridView());                
            }
            TBaseDevExpressAdapter adapter = GetGridViewAdapter(gridView);

            // A view type that GetGridViewAdapter does not recognise stops the build here with an
            // exception.
            if (adapter == null)
            {
                throw new TracedException("Для типа вью '{0}' представленного в контроле не найден адаптер.", gridView.GetType().Name);
            }

            try
            {
                BuildGridView(gridControl, entityView, gridView, adapter, GridWorkMode);
            }
            finally
            {
                adapter.EndInit();
            }
        }

        /// <summary>
        /// Clears the adapter, adds every attribute group, then adds one column per attribute in
        /// display order. A column is editable only in Editable mode and only for an attribute that
        /// is not read-only.
        /// </summary>
        protected virtual void BuildGridView(GridControl gridControl, TEntityView entityView, BaseView gridView, TBaseDevExpressAdapter adapter, EGridWorkMode GridWorkMode)
        {
            adapter.BeginInit();
            adapter.Clear();

            foreach (TAttributeViewGroup attrGroup in entityView.GetAttributeViewGroups())
            {
                adapter.AddGroup(attrGroup);
            }
            try
            {
                gridControl.BeginInit();
                foreach (TAttributeView attrView in entityView.GetAttributeViewsOrdered())
                {
                    GridColumn col = adapter.AddColumn(attrView);
                    col.OptionsColumn.AllowEdit = GridWorkMode == EGridWorkMode.Editable && !attrView.IsReadOnly;

                    if (attrView.AttributeRow.IsInForeignKey)
                    {
                        RepositoryItemLookUpEdit rluLookUp = new RepositoryItemLookUpEdit();
                        TKeyPropertyRow key = attrView.AttributeRow.GetForeignKey();
                        // The first list holds the parent entity's full, unfiltered data source,
                        // so existing cell values can be displayed before any popup opens.
                        rluLookUp.DataSource = DataSourceResolver.GetDataSource(key.ParentRelation.Entity);
                        // The Tag carries the owning view to the popup handler, which reads the
                        // focused row from it.
                        rluLookUp.Tag = gridView;
                        rluLookUp.Name = attrView.AttributeRow.AppName;
                        // Declared as null first so the lambda can refer to itself when it
                        // unsubscribes.
                        CancelEventHandler handler = null;
                        handler = (sender, e) =>
                            {
                                try
                                {
                                    fLoading.ShowLoading("Идет загрузка...");
                                    LookUpEdit lookUpEdit = (LookUpEdit)sender;
                                    ColumnView ownerView = (ColumnView)rluLookUp.Tag;
                                    // Reloads the popup list through the resolver, filtered by the
                                    // foreign key and by the owning view's focused data row.
                                    lookUpEdit.Properties.DataSource = DataSourceResolver.GetDataSource(key.ParentRelation.Entity, true, key, ownerView.GetDataRow(ownerView.FocusedRowHandle));
                                    // Copies the filtered source back to the repository item,
                                    // which all cells of the column share.
                                    rluLookUp.DataSource = lookUpEdit.Properties.DataSource;
                                    // Unsubscribing makes the reload happen once per repository
                                    // item. If loading throws before this point, the handler stays
                                    // attached and the next popup tries again.
                                    rluLookUp.QueryPopUp -= handler;
                                }
                                catch (Exception ex)
                                {
                                    fErrorMessage.ShowErrorMessage("При загрузке данных произошла ошибка.", ex);
                                }
                                finally
                                {
                                    // The loading indicator is hidden on both success and failure.
                                    fLoading.HideLoading();
                                }
                            };
                        rluLookUp.QueryPopUp += handler;
                        // Only the first key attribute of the parent relation becomes the value
                        // member; for example, a two-part key uses just its first part.
                        rluLookUp.ValueMember = key.ParentRelation.GetKeyAttributeRows()[0].Attribute.AppName;
                        // The display member comes from the linked entity view's default attribute
                        // when one is set, and otherwise from the parent entity's default view.
                        rluLookUp.DisplayMember = (attrView.LinkedEntityView ?? key.ParentRelation.Entity.GetDefaultView()).GetDefaultAttribute().AttributeRow.AppName;
                        // When the parent default view's default attribute is itself a foreign
                        // key, the display member becomes that key's AppName. This check looks
                        // only at the parent's default view and overrides the linked entity view
                        // choice.
                        if (key.ParentRelation.Entity.GetDefaultView().GetDefaultAttribute().AttributeRow.IsInForeignKey)
                        {
                            rluLookUp.DisplayMember = key.ParentRelation.Entity.GetDefaultView().GetDefaultAttribute().AttributeRow.GetForeignKey().AppName;
                        }
                        col.ColumnEdit = rluLookUp;
                        gridView.GridControl.RepositoryItems.Add(rluLookUp);
                        // Builds the lookup's own popup columns in read-only mode from the parent
                        // entity.
                        GridBuilderManager.BuildGrid(rluLookUp, this.DataSourceResolver, EGridWorkMode.ReadOnly, key.ParentRelation.Entity, "SimpleLookUp", true);
                    }
                }
            }
            finally
            {
                // Pairs with BeginInit inside the try, so the control leaves its init state even
                // if adding a column fails.
                gridControl.EndInit();
            }
            // Applies to GridView and its banded subclasses and turns off master-detail mode.
            if (gridView is GridView)
            {
                ((GridView)gridView).OptionsDetail.EnableMasterViewMode = false;
            }
        }

        /// <summary>
        /// Checks run from the most derived type to the least: AdvBandedGridView derives from
        /// BandedGridView, which derives from GridView. Testing GridView first would therefore hide
        /// the banded adapters. Any other view type yields null.
        /// </summary>
        private TBaseDevExpressAdapter GetGridViewAdapter(BaseView gridView)
        {
            if (gridView is AdvBandedGridView)
            {
                return new TAdvBandedGridViewAdapter(gridView, DataSourceResolver);
            }
            else if (gridView is BandedGridView)
            {
                return new TBandedGridViewAdapter(gridView, DataSourceResolver);
            }
            else if (gridView is GridView)
            {
                return new TGridViewAdapter(gridView, DataSourceResolver);
            }
            else if (gridView is CardView)
            {
                return new TCardViewAdapter(gridView, DataSourceResolver);
            }
            else if (gridView is LayoutView)
            {
                return new TLayoutViewAdapter(gridView, DataSourceResolver);
            }
            return null;
        }

        /// <summary>
        /// Returns the control's DataSource unchanged; an argument that is not a GridControl fails
        /// the cast.
        /// </summary>
        public override object GetDataSourceFromGrid(object gridControl)
        {
            ParamMissedException.CheckParam(gridControl, "gridControl");

            return ((GridControl)gridControl).DataSource;
        }
    }
}

/*
 * Adapts a DevExpress BandedGridView. Each attribute group becomes a band, kept by group ID. Each
 * column is created as a BandedGridColumn through the base AddColumn and then moved into its
 * group's band. AddGroup must therefore run for a group before AddColumn runs for any of its
 * attributes, or AddColumn throws. EndInit forgets the group map and removes bands that ended up
 * with no columns.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Common;

namespace Campus.BaseEngine.MetaData.Controls.GridAdapter
{
    internal class TBandedGridViewAdapter:TGridViewAdapter
    {
        protected Dictionary<Guid, GridBand> GroupBands = new Dictionary<Guid, GridBand>();
        internal TBandedGridViewAdapter(BaseView gridView, IDataSourceResolver DataSourceResolver) :
            base(gridView, DataSourceResolver)
        {
        }


        /// <summary>
        /// The base constructor only checks for GridView, so a view of another GridView subclass
        /// passes construction and fails here with an invalid cast on first use.
        /// </summary>
        private BandedGridView bandedView
        {
            get { return (BandedGridView)gridView;}
        }

        internal override void Clear()
        {
            base.Clear();
            bandedView.Bands.Clear();
            GroupBands.Clear();
        }

        internal override object AddGroup(TAttributeViewGroup attrGroup)
        {
            var band = bandedView.Bands.Add();
            band.Caption = attrGroup.ShortName;
            // A second group with the same ID makes Dictionary.Add throw an ArgumentException.
            GroupBands.Add(attrGroup.AttributeViewGroupID, band);
            return band;
        }

        internal override GridColumn AddColumn(TAttributeView attrView)
        {
            // The cast holds because CreateColumn is overridden below to return BandedGridColumn.
            var column = (BandedGridColumn)base.AddColumn(attrView);

            if (!GroupBands.ContainsKey(attrView.AttributeViewGroup.AttributeViewGroupID))
            {
                throw new TracedException("Для колонки '{0}' не найдена инициализированная группа '{1}'.", 
                    attrView.ShortName, attrView.AttributeViewGroup.ShortName);
            }

            GroupBands[attrView.AttributeViewGroup.AttributeViewGroupID].Columns.Add(column);            

            return column;

        }

        protected override GridColumn CreateColumn()
        {
            var column = new BandedGridColumn();
            return column;

        }

        internal override void EndInit()
        {
            base.EndInit();
            GroupBands.Clear();
            // Iterates from the end so that removing a band does not shift the indexes of bands
            // still to be checked.
            for (int i = bandedView.Bands.Count - 1; i >= 0; i--)
            {
                if (bandedView.Bands[i].Columns.Count == 0)
                {
                    bandedView.Bands.Remove(bandedView.Bands[i]);
                }
            }
        }
    }
}

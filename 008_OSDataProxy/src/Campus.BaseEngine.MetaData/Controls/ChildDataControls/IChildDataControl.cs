/*
 * Declares the contract for a control that shows the child rows of a parent DataRow through a
 * foreign key. It exposes a grid control that can be built, and events for row add, edit and
 * delete, for row and column access checks and for data changes. A binder wires a parent control's
 * child data controls to a row, a resolver and those handlers in one call.
 */
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Data;
using System;
using System.Data;
using System.Windows.Forms;

namespace Campus.BaseEngine.MetaData.Controls.ChildDataControls
{
    /// <summary>
    /// Handler type for onCheckRowColumnAccess; the args carry the row and column being asked
    /// about, and the bool result is the handler's answer.
    /// </summary>
    public delegate bool CheckRowColumnAccess(object sender, CheckRowColumnAccessArgs args);

    public interface IChildDataControl
    {
        DataRow ParentRow { get; set; }

        NorlavexMetaData.TForeignKey ForeignKey { get; set; }
        object DataSource { get; set; }
        Control DataGrid { get; }
        IDataSourceResolver dataSourceResolver { get; set; }

        [Obsolete]
        event EventHandler<EventArgs> onChildRowAdd;

        event EventHandler<TDataRowsArgs> onChildRowEdit;
        event EventHandler<TDataRowsArgs> onChildRowDelete;

        event CheckRowColumnAccess onCheckRowColumnAccess;

        event EventHandler<TDataRowsArgs> onParentRowNewToAddToTable;

        event EventHandler onDataChanged;
    }

    public interface IChildDataControlsBinder
    {
        void Bind(Control ParentControl, DataRow row, Campus.BaseEngine.MetaData.Common.IDataSourceResolver resolver
            , EventHandler<EventArgs> onChildRowAdd
            , EventHandler<TDataRowsArgs> onChildRowDelete
            , EventHandler<TDataRowsArgs> onChildRowEdit
            , CheckRowColumnAccess onCheckRowColumnAccess
            , EventHandler<TDataRowsArgs> onDataItemNeedToAddToTable
            , EventHandler onDataChanged
        );
    }
}

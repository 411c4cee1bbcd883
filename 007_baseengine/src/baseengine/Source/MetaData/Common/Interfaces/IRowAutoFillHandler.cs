/*
 * Declares an autofill handler bound to a settable DataRow. ProcessValues takes values keyed by
 * column name together with one column name, and start and finish events carry an attribute view.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Campus.BaseEngine.MetaData.TableLoader;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;


namespace Campus.BaseEngine.MetaData.Common
{
    public interface IRowAutoFillHandler
    {
        DataRow Row { get;  set; }

        event EventHandler<GenericEventArgs<TAttributeView>> onStart;

        event EventHandler<GenericEventArgs<TAttributeView>> onFinish;

        /// <summary>
        /// The error event pairs the attribute view with the exception raised for it.
        /// </summary>
        event EventHandler<GenericEventArgs<KeyValuePair<TAttributeView, Exception>>> onError;

        void ProcessValues(Dictionary<String, object> values, String ColumnName);
    }
}

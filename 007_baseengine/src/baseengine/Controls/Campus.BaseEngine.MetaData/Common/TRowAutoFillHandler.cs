/*
 * Keeps the auto-filled columns of one DataRow up to date while the user edits it. The constructor
 * hooks the table's ColumnChanging event. When a column of this row is about to change, the
 * handler snapshots the row with the proposed value and runs every registered attribute view that
 * depends on that column through the processor chosen by its AutoFillQueryType. It then writes the
 * result back into the row. Views must first be registered with AddAttributeView. Writing a result
 * raises ColumnChanging again, so dependent views cascade, while _processingColumns stops a view
 * from re-entering itself. Progress and failures are reported through onStart, onFinish and
 * onError.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;

using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.Utils;

namespace Campus.BaseEngine.MetaData.Common
{
    /// <summary>
    /// Обработчик событий для автозаполняемых аттрибутов строки
    /// </summary>
    public class TRowAutoFillHandler : IRowAutoFillHandler
    {
        /// <summary>
        /// Строка
        /// </summary>
        public DataRow Row { get; set; }

        /// <summary>
        /// Процессоры значений
        /// </summary>
        public Dictionary<EAutoFillQueryType, IAutoFillFieldProcessor> Processors { get; set; }

        /// <summary>
        /// Maps each registered view to the parent field names its processor found at registration
        /// time.
        /// </summary>
        private Dictionary<NorlavexMetaData.TAttributeView, List<string>> attrs = new Dictionary<NorlavexMetaData.TAttributeView, List<string>>();

        /// <summary>
        /// Конструктор класса обработчика для строки таблицы
        /// </summary>
        /// <param name="row">Строка таблицы.</param>
        /// <param name="processors">Процессоры значений.</param>
        public TRowAutoFillHandler(DataRow row, Dictionary<EAutoFillQueryType, IAutoFillFieldProcessor> processors)
        {
            ParamMissedException.CheckParam(row, "row");
            ParamMissedException.CheckParam(processors, "processors");
            
            Row = row;
            Processors = processors;

            // The subscription covers every row of the table, so the handler must filter for its
            // own row.
            row.Table.ColumnChanging += new DataColumnChangeEventHandler(Table_ColumnChanging);
        }

        void Table_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if(e.Row!=Row)
                return;
            // Object.Equals on the boxed current and proposed values, so setting 5 over 5 does
            // nothing.
            if(Row[e.Column].Equals(e.ProposedValue))
                return;
            // During ColumnChanging the row still holds the old value, so the proposed value is
            // substituted into the snapshot the processors see.
            Dictionary<string, object> values = new Dictionary<string,object>();
            foreach (DataColumn column in e.Row.Table.Columns)
                if (column != e.Column)
                    values[column.ColumnName] = e.Row[column];
                else
                    values[column.ColumnName] = e.ProposedValue;
            
            ProcessValues(values,e.Column.ColumnName);
        }

        /// <summary>
        /// An empty ColumnName makes every registered view run regardless of its parents.
        /// </summary>
        public void ProcessValues(Dictionary<string, object> values,string ColumnName)
        {
            foreach (KeyValuePair<NorlavexMetaData.TAttributeView, List<string>> attr in attrs)
            {
                // Skips a view that is already being filled higher up the call stack, which stops
                // the recursive ColumnChanging from re-running it.
                if (_processingColumns.Contains(attr.Key))
                    continue;
                lock (_processingColumns)
                {
                    _processingColumns.Add(attr.Key);
                    try
                    {
                        try
                        {
                            // A view runs when the column is among its parents or when it has no
                            // parents. With parents [Price, Qty], a change to Qty runs it and a
                            // change to Discount skips it. The continue still passes through the
                            // finally, so onFinish fires for skipped views too.
                            if (ColumnName != "" && !attr.Value.Contains(ColumnName) && attr.Value.Count != 0)
                                continue;
                            InvokeOnStart(attr.Key);
                            // This assignment raises ColumnChanging again, so views depending on
                            // this target column are processed recursively with a fresh snapshot.
                            Row[attr.Key.AttributeRow.AppName] = GetProcessor(attr.Key.AutoFillQueryType).Process(Row, values, attr.Key);
                        }
                        catch (Exception ex)
                        {
                            // Processor failures are passed to onError and not rethrown, so the
                            // remaining views still run.
                            InvokeOnError(attr.Key, ex);
                        }
                    }
                    finally
                    {
                        InvokeOnFinish(attr.Key);
                        _processingColumns.Remove(attr.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Parent fields are computed once here, and registering the same view twice makes
        /// Dictionary.Add throw.
        /// </summary>
        public void AddAttributeView(NorlavexMetaData.TAttributeView attributeView)
        {
            ParamMissedException.CheckParam(attributeView, "attributeView");

            IAutoFillFieldProcessor processor = GetProcessor(attributeView.AutoFillQueryType);
            List<string> parentFilels = processor.GetParentFields(attributeView); 
            attrs.Add(attributeView, parentFilels);
        }

        /// <summary>
        /// The int query type is cast to EAutoFillQueryType, and a type with no registered
        /// processor throws.
        /// </summary>
        private IAutoFillFieldProcessor GetProcessor(int type)
        {
            if (!Processors.ContainsKey((EAutoFillQueryType)type))
                throw new TracedException("Для типа {0}, ");
            return Processors[(EAutoFillQueryType)type];
        }

        /// <summary>
        /// Событие вызывается перед заполнением поля
        /// </summary>
        public event EventHandler<GenericEventArgs<NorlavexMetaData.TAttributeView>> onStart;

        private void InvokeOnStart(NorlavexMetaData.TAttributeView attributeView)
        {
            if (onStart != null)
                onStart(this, new GenericEventArgs<NorlavexMetaData.TAttributeView>(attributeView));
        }

        /// <summary>
        /// Событие вызывается после заполнения поля
        /// </summary>
        public event EventHandler<GenericEventArgs<NorlavexMetaData.TAttributeView>> onFinish;
        /// <summary>
        /// Событие вызывается в случае возникновения ошибки при процессинге
        /// </summary>
        public event EventHandler<GenericEventArgs<KeyValuePair<NorlavexMetaData.TAttributeView, Exception>>> onError;

        private void InvokeOnFinish(NorlavexMetaData.TAttributeView attributeView)
        {
            if (onFinish != null)
                onFinish(this, new GenericEventArgs<NorlavexMetaData.TAttributeView>(attributeView));
        }

        private void InvokeOnError(NorlavexMetaData.TAttributeView attributeView, Exception exception)
        {
            if (onError != null)
                onError(this, new GenericEventArgs<KeyValuePair<NorlavexMetaData.TAttributeView, Exception>>(new KeyValuePair<NorlavexMetaData.TAttributeView, Exception>(attributeView, exception)));
        }

        /// <summary>
        /// Views currently being filled, used as the re-entrance guard in ProcessValues.
        /// </summary>
        IList<NorlavexMetaData.TAttributeView> _processingColumns = new List<NorlavexMetaData.TAttributeView>();
    }

    /// <summary>
    /// Event arguments carrying one payload of any type in the public Data field.
    /// </summary>
    public class GenericEventArgs<DataType> : EventArgs
    {
        public DataType Data;

        public GenericEventArgs(DataType data)
        {
            this.Data = data;
        }
    }
}

/*
 * Holds one auto-fill field processor per query type and hands them to row handlers, which fill a
 * row's fields from an SQL query or from DataSet data. CreateRowChangeHandler collects the
 * attribute views of an entity view that have a query and a query type and wraps them in one
 * handler for the row. The SQL processor gets its database manager from the service provider when
 * this object is constructed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using Campus.BaseEngine;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.DataAccess;

namespace Campus.BaseEngine.MetaData.Common
{
    public class TMetaDataSQLAutoFill : IMetaDataSQLAutoFill
    {
        #region Class-specific variables and properties

        /// <summary>
        /// Keyed by query type, and passed by reference to every row handler created here.
        /// </summary>
        public Dictionary<EAutoFillQueryType, IAutoFillFieldProcessor> processors = new Dictionary<EAutoFillQueryType, IAutoFillFieldProcessor>();

        #endregion

        #region Initialization and Destruction

        public TMetaDataSQLAutoFill(IServiceProvider ServiceProvider)
        {
            ParamMissedException.CheckParam(ServiceProvider, "serviceProvider");
            // Must be set before the next line, because GetService reads this property.
            this.serviceProvider = ServiceProvider;
            processors.Add(EAutoFillQueryType.SQL, new TSQLAutoFillFieldProcessor() 
            { dbManager = GetService<IDbManager>() });
            processors.Add(EAutoFillQueryType.DataSet, new TDataSetAutoFillFieldProcessor());
        }

        #endregion

        #region IMetaDataSQLAutoFill Members

        public IServiceProvider serviceProvider { get; set; }

        private _serviceType GetService<_serviceType>()
        {
            return (_serviceType)serviceProvider.GetService(typeof(_serviceType));
        }

        /// <summary>
        /// Returns null when no attribute view in the entity view needs auto-fill. Otherwise it
        /// returns one handler for the row with every such view added in order.
        /// </summary>
        public IRowAutoFillHandler CreateRowChangeHandler(DataRow row, NorlavexMetaData.TEntityView entityView)
        {
            ParamMissedException.CheckParam(row, "row");
            ParamMissedException.CheckParam(entityView, "entityView");

            TRowAutoFillHandler result = null;

            foreach (NorlavexMetaData.TAttributeView attributeView in entityView.GetAttributeViews())
                if (DoAutoFillNeeded(attributeView))
                {
                    if (result == null)
                        result = new TRowAutoFillHandler(row, processors);
                    result.AddAttributeView(attributeView);
                }

            return result;
        }

        /// <summary>
        /// Auto-fill applies only when the view has a non-empty query and a query type.
        /// </summary>
        private bool DoAutoFillNeeded(NorlavexMetaData.TAttributeView view)
        {
            return !view.IsAutoFillQueryNull() && !string.IsNullOrEmpty(view.AutoFillQuery)
                && !view.IsAutoFillQueryTypeNull();
        }

        #endregion
    }
}

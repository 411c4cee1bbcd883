/*
 * Declares a builder that produces an array of DataSets from string-keyed source DataSets.
 */
using System;
using System.Collections.Generic;

using System.Data;

namespace Campus.BaseEngine.MetaData.Common
{
    public interface IDataSetBuilder
    {
        DataSet[] BuildDataSets(Dictionary<String, DataSet> dataSets);
    }
}

/*
 * Contract for metadata-driven controls that receive a service provider and the attribute view
 * they are built from.
 */
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.Utils;
using Microsoft.Practices.CompositeUI;
using System;
using System.Windows.Forms;


namespace Campus.BaseEngine.MetaData.Controls
{
    public interface IMetaDataControlWithServiceProvider
    {
        IServiceProvider serviceProvider { get; set; }

        Campus.BaseEngine.MetaData.Data.NorlavexMetaData.TAttributeView attributeView { get; set; }
    }
}

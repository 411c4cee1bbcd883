/*
 * Registers custom data-source resolvers with the metadata resolver, each keyed by a KeyProperty
 * row that is looked up by its AppName in the metadata DataSet. The metadata must already hold
 * those rows when Configure runs. The first six registrations assume their key properties exist,
 * while the last three are made only when the lookup finds a row.
 */
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.MetaData.Configurators;

namespace Campus.BaseEngine.MetaData.Configurators
{
    /// <summary>
    /// Конфигуратор, автоматически регестрирующий кастомные резольверы в резольвере метаданных
    /// </summary>
    public class TCustomResolverConfigurator : IConfigurator
    {
        /// <summary>
        /// DataSet метаданных
        /// </summary>
        private NorlavexMetaData dsMetaData;
        
        /// <summary>
        /// Резольвер метаданных
        /// </summary>
        private IDataSourceResolver resolver;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsMetaData">DataSet метаданных</param>
        /// <param name="resolver">Резольвер метаданных</param>
        public TCustomResolverConfigurator(NorlavexMetaData dsMetaData, IDataSourceResolver resolver)
        {
            // Both arguments are required; they are only stored here and are used later in
            // Configure.
            ParamMissedException.CheckParam(dsMetaData, "dsMetaData");
            ParamMissedException.CheckParam(resolver, "resolver");

            this.dsMetaData = dsMetaData;
            this.resolver = resolver;
        }

        /// <summary>
        /// Метод регистрации кастомных резольверов в резольвере метаданных
        /// </summary>
        public void Configure()
        {
            // A lookup that finds no row passes a null key, which RegisterCustomResolver rejects
            // through its parameter check. Registering a key that is already present replaces its
            // resolver. A resolver is consulted only when a data source is requested with a row
            // and this same key property row.
            resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK_md_Attribute__md_KeyAttribute"), new TFK_md_Attribute__md_KeyAttribute_CustomResolver(dsMetaData));
            resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK_md_KeyProperty__md_KeyProperty"), new TFK_md_KeyProperty__md_KeyProperty_CustomResolver(dsMetaData));
            resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK_md_KeyProperty__md_KeyProperty"), new TFK_md_KeyProperty__md_KeyProperty_CustomResolver(dsMetaData));
            resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK_ui_AttributeView_md_Attribute"), new TFK_ui_AttributeView_md_Attribute_CustomResolver(dsMetaData));
            resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK_UI_FOREI_FK1_FOREI_MD_KEYPR"), new TFK_UI_FOREI_FK1_FOREI_MD_KEYPR_CustomResolver(dsMetaData));
            resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK_md_AttributeViewGroup__ui_AttributeView"), new TFK_md_AttributeViewGroup__ui_AttributeView_CustomResolver(dsMetaData));
            // Each optional key is looked up twice: once for the test and once for the
            // registration.
            if (dsMetaData.KeyProperty.GetByAppName("FK1_CommandAttribute") != null)
                resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK1_CommandAttribute"), new TFK1_CommandAttribute_CustomResolver(dsMetaData));
            if (dsMetaData.KeyProperty.GetByAppName("FK2_CommandButton") != null)
                resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK2_CommandButton"), new TFK2_CommandButton_CustomResolver(dsMetaData));
            if (dsMetaData.KeyProperty.GetByAppName("FK3_CommandButton") != null)
                resolver.RegisterCustomResolver(dsMetaData.KeyProperty.GetByAppName("FK3_CommandButton"), new TFK3_CommandButton_CustomResolver(dsMetaData));
        }
    }
}

/*
 * Reads the PipeLine configuration section into typed descriptors and picks a pipeline description
 * by product kind. The handler wraps the section's inner XML in a PipeLineSection root and hands
 * it to XmlSerializer, which fills the descriptor classes below. A section holds several
 * product-loader descriptors plus a default, each loader lists its kinds and its commands, and
 * each command may list validators with their own kinds.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using Campus.BaseEngine.Utils;

namespace Campus.Catalog.Converter.Common.PipeLine
{
    /// <summary>
    /// Классы обработчики конфигурации трубопровода
    /// </summary>
    public class TPipeLineConfigSectionHandler : IConfigurationSectionHandler
    {

        #region IConfigurationSectionHandler Members

        public object Create(object parent, object configContext, XmlNode section)
        {
            XmlDocument doc = new XmlDocument();
            // The wrapper gives XmlSerializer the PipeLineSection root element it expects for this
            // type, whatever the section's own element is called.
            doc.InnerXml = "<PipeLineSection>" + section.InnerXml + "</PipeLineSection>";
            
            XmlReader r= new XmlNodeReader(doc.DocumentElement);

            XmlSerializer ser = new XmlSerializer(typeof(PipeLineSection));

            // XML that does not fit the descriptor shape makes Deserialize throw
            // InvalidOperationException, which propagates out of Create.
            PipeLineSection ts = (PipeLineSection)ser.Deserialize(r);

            return ts;
        }
        #endregion
    }

    #region Описатели конвейера
    /// <summary>
    /// Классы описатели секции PipeLine конфигурационного файла
    /// </summary>
    [Serializable]
    public class PipeLineSection
    {
        private TProductLoaderPipeLineDescriptor[] _ProductLoader;

        private TProductLoaderPipeLineDescriptor _DefaultProductLoader;
        /// <summary>
        /// Список конвейеров обработки товаров
        /// </summary>
        [XmlElement(ElementName="")]
        public TProductLoaderPipeLineDescriptor[] ProductLoader
        {
            get { return _ProductLoader; }
            set { _ProductLoader = value; }
        }

        [XmlElement(ElementName = "")]
        public TProductLoaderPipeLineDescriptor DefaultProductLoader
        {
            get { return _DefaultProductLoader; }
            set { _DefaultProductLoader = value; }
        }

        /// <summary>
        /// Returns the first loader whose TPKindID list contains the requested kind, scanning
        /// loaders and ids in document order and treating null arrays as empty. When nothing
        /// matches, it returns the default loader, which is null if none was configured. For
        /// example, loaders {1,2} and {2,3} with kind 2 give the first one, and kind 9 gives the
        /// default.
        /// </summary>
        public TProductLoaderPipeLineDescriptor this[int TPKindID]
        {
            get
            {
                foreach (TProductLoaderPipeLineDescriptor descr in this.ProductLoader ?? new TProductLoaderPipeLineDescriptor[0])
                {
                    foreach (int j in descr.TPKindID ?? new int[0])
                    {
                        if (j == TPKindID) return descr;
                    }
                }

                return this.DefaultProductLoader;
            }
        }
    }

    [Serializable]
    public class TProductLoaderPipeLineDescriptor
    {
        private TPipeLineCommandDescriptor[] _command;

        /// <summary>
        /// If an id is listed in two loaders, the indexer above resolves it to the earlier one.
        /// </summary>
        [XmlElement(ElementName="")]
        public int[] TPKindID { get; set; }

        /// <summary>
        /// Список версий, для которых предназначен конвеер
        /// </summary>
        [XmlAttribute]
        public string Version { get; set; }

        /// <summary>
        /// Список обработчиков команд
        /// </summary>
        [XmlElement(ElementName="")]
        public TPipeLineCommandDescriptor[] command
        {
            get { return _command; }
            set { _command = value; }
        }
    }


    [Serializable]
    public class TPipeLineCommandDescriptor
    {
        public string InitializeString { get; set; }
        public string ClassName { get; set; }
        public string AssemblyName { get; set; }

        /// <summary>
        /// нагрузка обработчика команд продукта
        /// </summary>
        [XmlElement(ElementName="")]
        public TValidatorDescriptor[] Validator { get; set; }
    }

    [Serializable]
    public class TValidatorDescriptor
    {
        [XmlElement(ElementName="")]
        public int[] TPKindID { get; set; }

        public string ValidatorAssemblyName { get; set; }
        public string ValidatorClassName { get; set; }
        public string ValidatorInitializeString { get; set; }
    }
    #endregion
}

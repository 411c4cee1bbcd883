/*
 * Lets the .NET configuration system build objects from the node-loaders section. Create
 * deserializes the section's XML with XmlSerializer into a NodeLoadersManagerSection, which holds
 * loader descriptors and key/value replacement pairs. Each descriptor names a node type plus the
 * class and assembly to load for it. GetNodeLoaderType resolves that pair into the Type that the
 * configurator instantiates.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Reflection;
using System.Xml.Serialization;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    public class TNodeLoadersManagerSectionHandler : IConfigurationSectionHandler
    {        
        #region IConfigurationSectionHandler Members

        /// <summary>
        /// parent and configContext are not used. Each call builds a new serializer and returns a
        /// fresh section object, and malformed XML surfaces as the serializer's exception.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            XmlReader nodeReader = new XmlNodeReader(section);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(NodeLoadersManagerSection));
            NodeLoadersManagerSection nodeLoadersManagerSection = (NodeLoadersManagerSection) xmlSerializer.Deserialize(nodeReader);
            return nodeLoadersManagerSection;
        }

        #endregion
    }

    [Serializable()]
    public class NodeLoadersManagerSection
    {
        private NodeLoaderDescriptor[] _NodeLoaders;
        [XmlElement(ElementName = "")]
        public NodeLoaderDescriptor[] NodeLoader 
        {
            get { return _NodeLoaders; }
            set { _NodeLoaders = value; }
        }

        [XmlElement(ElementName="")]
        public SReplaceKeyValue[] RegularReplacement { get; set; }
    }

    [Serializable()]
    public struct SReplaceKeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    [Serializable()]
    public class NodeLoaderDescriptor
    {        
        private string _NodeTypeName;
        public string NodeTypeName
        {
            get { return _NodeTypeName; }
            set { _NodeTypeName = value; }
        }

        private string _AssemblyName;
        public string AssemblyName
        {
            get { return _AssemblyName; }
            set { _AssemblyName = value; }
        }

        private string _ClassName;
        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        /// <summary>
        /// Resolution goes to TTypeLoader.LoadType with the class name first and the assembly name
        /// second; the configurator activates whatever Type comes back.
        /// </summary>
        public Type GetNodeLoaderType()
        {
            return BaseEngine.Utils.TTypeLoader.LoadType(ClassName, AssemblyName);
        }

    }
}

using System;
using System.Xml;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.NewTemplateDocNodeParsers
{
    public abstract class TAbstractNodeParser
    {
        public static void Initialize(string appBasePath, NorlavexScormData ds)
        {
            throw new NotImplementedException();
        }

        public static TAbstractNodeParser GetNodeParser(string typeCaption)
        {
            throw new NotImplementedException();
        }

        public abstract void Parse(NorlavexScormData ds, NorlavexScormData.NodeRow row, XmlDocument doc, XmlNodeList tables, ref int tableIndex, XmlNamespaceManager nm);
    }
}

using System;
using System.Xml;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Catalog.Converter.Scorm.OldFormatQuestions
{
    public static class TOpenParser
    {
        public static int Parse(NorlavexScormData.NodeRow node, XmlNodeList paras, int index, NorlavexScormData ds, XmlNamespaceManager nm, string sourceDir)
        {
            throw new NotImplementedException();
        }
    }
}

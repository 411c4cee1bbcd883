using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Scorm.NodeLoaders;

namespace Campus.Catalog.Converter.Scorm
{
    /// <summary>
    /// Загрузчики узлов по имени типа узла (без учета регистра); заполняется TNodeLoadersConfigurator из NodeLoadersManagerSection
    /// </summary>
    public class TNodeLoadersManager : INodeLoadersManager
    {
        private readonly Dictionary<string, INodeLoader> loaders = new Dictionary<string, INodeLoader>(StringComparer.OrdinalIgnoreCase);

        public INodeLoader GetNodeLoader(string TypeName)
        {
            INodeLoader loader;
            if (!loaders.TryGetValue((TypeName ?? "").Trim(), out loader))
                throw new TracedException("Для узлов типа '{0}' не задан загрузчик (NodeLoadersManagerSection).", TypeName);
            return loader;
        }

        public void RegisterNodeLoader(string TypeName, INodeLoader NodeLoader)
        {
            loaders[TypeName.Trim()] = NodeLoader;
        }
    }
}

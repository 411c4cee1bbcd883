/*
 * Registry of node loaders keyed by node type name.
 */
using System;
using Campus.Catalog.Converter.Scorm.NodeLoaders;

namespace Campus.Catalog.Converter.Scorm
{
  public interface INodeLoadersManager
  {
    INodeLoader GetNodeLoader(string TypeName);
    void RegisterNodeLoader(string TypeName, INodeLoader NodeLoader);
  }
}

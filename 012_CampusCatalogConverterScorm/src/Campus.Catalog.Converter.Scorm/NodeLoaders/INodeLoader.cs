/*
 * Contract for loaders that turn one data-set node into output, given page HTML elements, the
 * source file, the product and the output folder.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
  public interface INodeLoader
  {
    /// <summary>
    /// Returns an int computed from the node, index and elements.
    /// </summary>
    int LoadNode(NorlavexScormData.NodeRow Node, int index, mshtml.IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath);

    BaseEngine.Interfaces.IController Controller { get; set; }

    List<SReplaceKeyValue> RegularReplacement { get; set; }
  }
}

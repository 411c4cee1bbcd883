/*
 * Base for loaders that read one course node from a flat sequence of HTML DOM elements. LoadNode
 * walks forward from a start index, hands the first table it meets to ParseAttributesTable and the
 * next table to ParseNodeDataTable, then returns the index where the caller should continue.
 * Subclasses supply the data set structure and the data-table parsing. parseHTML gives them the
 * cleaned inner HTML of an element.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Scorm.Data;
using mshtml;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
  public abstract class TAbstractNodeLoader : INodeLoader
  {
    public IController Controller { get; set; }
    /// <summary>
    /// Regex pattern and replacement pairs that parseHTML applies case-insensitively in list order.
    /// When this is null, the step is skipped.
    /// </summary>
    public List<SReplaceKeyValue> RegularReplacement { get; set; }

    protected string parseHTML(IHTMLElement element)
    {
      // A lone paragraph child is unwrapped, so its paragraph tag does not end up in the result.
      if (element.children != null && ((IHTMLElementCollection)element.children).length == 1 && ((IHTMLElementCollection)element.children).item(0, 0) is IHTMLParaElement)
        element = (IHTMLElement)((IHTMLElementCollection)element.children).item(0, 0);
      string result = element.innerHTML != null ? element.innerHTML : "";
      if (RegularReplacement != null)
        foreach (SReplaceKeyValue kv in RegularReplacement)
          result = System.Text.RegularExpressions.Regex.Replace(result, kv.Key, kv.Value, RegexOptions.IgnoreCase);
      // Absolute positioning becomes relative, whatever run of spaces or semicolons surrounds it.
      // 'position:  absolute' becomes 'position:relative;'.
      return Regex.Replace(result, @"position: *absolute;*", "position:relative;", RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Loads node data from the HTML elements and sets node properties.
    /// </summary>
    /// <param name="Node">Node to load.</param>
    /// <param name="index">Starting index.</param>
    /// <param name="elements">Elements to process.</param>
    /// <returns>Ending index.</returns>
    public virtual int LoadNode(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath)
    {
      ParamMissedException.CheckParam(Node, "LoadNode", "Node");
      ParamMissedException.CheckParam(elements, "LoadNode", "elements");

      // The start index must lie within the array, so an empty array always throws here.
      if (index < 0 || index >= elements.Length)
      {
        throw new TracedException(rsErrors.WrongCollectionIndex, index);
      }
      // The structure is prepared before either table is parsed.
      InitializeDataSetStructure(Node.Table.DataSet);

      // Elements that are neither tables nor headers are skipped until the attributes table is
      // reached. A header met before that table throws.
      while (index < elements.Length)
      {
        IHTMLElement element = elements[index];
        if (element == null)
        {
          throw new TracedException(rsErrors.ElementNotFound, index);
        }
        if (element is IHTMLTable)
        {
          index = ParseAttributesTable(Node, index, elements);
          break;
        }
        if (element is IHTMLHeaderElement)
        {
          throw new TracedException("Неожиданное появление заголовка в районе текста '{0}'.", element.innerText);
        }
        index++;
      }


      // The second scan starts at the index ParseAttributesTable returned and finds the data table
      // the same way. If no table is found, index ends at elements.Length and is returned as is.
      while (index < elements.Length)
      {
        IHTMLElement element = elements[index];
        if (element == null)
        {
          throw new TracedException(rsErrors.ElementNotFound, index);
        }
        if (element is IHTMLTable)
        {
          index = ParseNodeDataTable(Node, index, elements, inFileName, TrainingProduct, outputPath);
          break;
        }
        if (element is IHTMLHeaderElement)
        {
          throw new TracedException("Неожиданное появление заголовка в районе текста '{0}'.", element.innerText);
        }
        index++;

      }

      
      return index;
    }

    /// <summary>
    /// Parse table of node - index matches start of table
    /// </summary>
    public virtual int ParseAttributesTable(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements)
    {
      // The default steps past the table without reading it.
      return ++index;
    }

    /// <summary>
    /// LoadNode calls this on the node's data set before either table is parsed.
    /// </summary>
    public abstract void InitializeDataSetStructure(System.Data.DataSet dataSet);

    /// <summary>
    /// process element[index] and makeup node according to it's type
    /// </summary>
    /// <returns>index of element to process</returns>
    public abstract int ParseNodeDataTable(NorlavexScormData.NodeRow Node, int index, IHTMLElement[] elements, string inFileName, ITrainingProduct TrainingProduct, string outputPath);
  }
}

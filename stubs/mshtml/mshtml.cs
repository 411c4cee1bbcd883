// Stand-in for the Microsoft.mshtml PIA (the interop assembly of Internet Explorer's DOM, MSHTML; Windows-only,
// not served by NuGet) over HtmlAgilityPack: only the types and members that 012/013 call, with the PIA's names and
// shapes. The DOM itself (parsing, innerText/innerHTML, live collections) is in Dom.cs.
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using HtmlAgilityPack;

namespace mshtml
{
  public interface IHTMLElement
  {
    string innerText { get; set; }
    string innerHTML { get; set; }
    string outerHTML { get; set; }
    string tagName { get; }
    /// <summary>Дочерние элементы (IHTMLElementCollection, как в PIA — типа object).</summary>
    object children { get; }
    /// <summary>Все элементы-потомки в порядке документа (IHTMLElementCollection).</summary>
    object all { get; }
  }

  public interface IHTMLDOMNode
  {
    string nodeName { get; }
  }

  public interface IHTMLElementCollection : IEnumerable
  {
    int length { get; }
    /// <summary>Число в name — порядковый номер (index тогда не нужен); строка — id/name элемента,
    /// index — номер среди совпавших. Вне диапазона — null.</summary>
    object item([Optional] object name, [Optional] object index);
    new IEnumerator GetEnumerator();
  }

  public interface IHTMLTable
  {
    IHTMLElementCollection rows { get; }
  }

  public interface IHTMLTableRow
  {
    IHTMLElementCollection cells { get; }
  }

  public interface IHTMLTableCell { }
  public interface IHTMLHeaderElement { }
  public interface IHTMLParaElement { }
  public interface IHTMLDivElement { }

  public interface IHTMLAnchorElement
  {
    string href { get; set; }
  }

  public interface IHTMLImgElement
  {
    string href { get; }
    string src { get; set; }
  }

  public interface IHTMLDocument2
  {
    void write([In] params object[] psarray);
    string url { get; set; }
  }

  /// <summary>Документ (в PIA — интерфейс с coclass). Содержимое задаётся через write, как вне браузера;
  /// каждый write дописывает текст и документ разбирается заново.</summary>
  public class HTMLDocument : IHTMLDocument2
  {
    readonly StringBuilder source = new StringBuilder();
    HtmlDocument document;
    string address;

    public void write([In] params object[] psarray)
    {
      if (psarray != null)
        foreach (object part in psarray)
          source.Append(part);
      document = Dom.Parse(source.ToString());
      Dom.SetUrl(document, address);
    }

    /// <summary>Адрес документа (у браузера - файл, который он открыл): по нему href ссылок и картинок - полные адреса, как в MSHTML.</summary>
    public string url
    {
      get { return address; }
      set { address = value; if (document != null) Dom.SetUrl(document, value); }
    }

    public IHTMLElement body
    {
      get { return document == null ? null : Dom.Wrap(Dom.Body(document)); }
    }

    public IHTMLElementCollection images
    {
      get { return document == null ? null : new HtmlElementCollection(() => document.DocumentNode.Descendants("img")); }
    }
  }

  /// <summary>Элемент &lt;table&gt; (в PIA — coclass; 012 приводит к нему IHTMLTable ради innerText).</summary>
  public class HTMLTableClass : IHTMLTable, IHTMLElement, IHTMLDOMNode
  {
    internal readonly HtmlNode Node;
    internal HTMLTableClass(HtmlNode node) { Node = node; }

    public IHTMLElementCollection rows { get { return new HtmlElementCollection(() => Dom.Rows(Node)); } }
    public string innerText { get { return Dom.InnerText(Node); } set { Dom.SetInnerText(Node, value); } }
    public string innerHTML { get { return Dom.InnerHtml(Node); } set { Dom.SetInnerHtml(Node, value); } }
    public string outerHTML { get { return Dom.OuterHtml(Node); } set { Dom.SetOuterHtml(Node, value); } }
    public string tagName { get { return Dom.TagName(Node); } }
    public string nodeName { get { return Dom.TagName(Node); } }
    public object children { get { return new HtmlElementCollection(() => Dom.ElementChildren(Node)); } }
    public object all { get { return new HtmlElementCollection(() => Dom.AllElements(Node)); } }
  }
}

// Stand-in for the Microsoft.mshtml PIA (Internet Explorer's DOM) over HtmlAgilityPack: the DOM behind the
// interfaces of mshtml.cs, only what 012/013 call. An element wrapper's class depends on its tag, so that
// `is IHTMLParaElement`, `is IHTMLTable`, ... hold as in MSHTML. innerText follows IE's rendering of text
// (entities decoded, whitespace collapsed, <br> and block ends as "\r\n", cells separated by tabs); innerHTML and
// outerHTML are serialized as IE's DOM does it (tag names in capitals, e.g. "<P class=MsoNormal>").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace mshtml
{
  /// <summary>Обёртка элемента: общие члены IHTMLElement/IHTMLDOMNode; интерфейсы тегов — в наследниках.</summary>
  internal class HtmlElement : IHTMLElement, IHTMLDOMNode
  {
    internal readonly HtmlNode Node;
    internal HtmlElement(HtmlNode node) { Node = node; }

    public string innerText { get { return Dom.InnerText(Node); } set { Dom.SetInnerText(Node, value); } }
    public string innerHTML { get { return Dom.InnerHtml(Node); } set { Dom.SetInnerHtml(Node, value); } }
    public string outerHTML { get { return Dom.OuterHtml(Node); } set { Dom.SetOuterHtml(Node, value); } }
    public string tagName { get { return Dom.TagName(Node); } }
    public string nodeName { get { return Dom.TagName(Node); } }
    public object children { get { return new HtmlElementCollection(() => Dom.ElementChildren(Node)); } }
    public object all { get { return new HtmlElementCollection(() => Dom.AllElements(Node)); } }
  }

  internal sealed class HtmlParaElement : HtmlElement, IHTMLParaElement { internal HtmlParaElement(HtmlNode n) : base(n) { } }
  internal sealed class HtmlHeaderElement : HtmlElement, IHTMLHeaderElement { internal HtmlHeaderElement(HtmlNode n) : base(n) { } }
  internal sealed class HtmlDivElement : HtmlElement, IHTMLDivElement { internal HtmlDivElement(HtmlNode n) : base(n) { } }
  internal sealed class HtmlTableCell : HtmlElement, IHTMLTableCell { internal HtmlTableCell(HtmlNode n) : base(n) { } }

  internal sealed class HtmlTableRow : HtmlElement, IHTMLTableRow
  {
    internal HtmlTableRow(HtmlNode n) : base(n) { }
    public IHTMLElementCollection cells { get { return new HtmlElementCollection(() => Dom.Cells(Node)); } }
  }

  internal sealed class HtmlAnchorElement : HtmlElement, IHTMLAnchorElement
  {
    internal HtmlAnchorElement(HtmlNode n) : base(n) { }
    public string href { get { return Dom.Href(Node, "href"); } set { Dom.SetAttribute(Node, "href", value); } }
  }

  internal sealed class HtmlImgElement : HtmlElement, IHTMLImgElement
  {
    internal HtmlImgElement(HtmlNode n) : base(n) { }
    // В MSHTML href картинки — её src (полный адрес по url документа; без url - как есть).
    public string href { get { return Dom.Href(Node, "src"); } }
    public string src { get { return Dom.GetAttribute(Node, "src"); } set { Dom.SetAttribute(Node, "src", value); } }
  }

  /// <summary>Живая коллекция, как в MSHTML: состав пересчитывается после каждого изменения DOM.</summary>
  internal sealed class HtmlElementCollection : IHTMLElementCollection
  {
    readonly Func<IEnumerable<HtmlNode>> source;
    List<HtmlNode> items;
    int version;

    internal HtmlElementCollection(Func<IEnumerable<HtmlNode>> source) { this.source = source; }

    List<HtmlNode> Items
    {
      get
      {
        if (items == null || version != Dom.Version)
        {
          version = Dom.Version;
          items = source().ToList();
        }
        return items;
      }
    }

    public int length { get { return Items.Count; } }

    public object item(object name, object index)
    {
      int i;
      if (IsMissing(name))
        return AsIndex(index, out i) ? At(Items, i) : null;
      if (AsIndex(name, out i))
        return At(Items, i);
      string key = Convert.ToString(name);
      var found = Items.Where(n => n.GetAttributeValue("id", null) == key || n.GetAttributeValue("name", null) == key).ToList();
      if (AsIndex(index, out i))
        return At(found, i);
      if (found.Count == 0)
        return null;
      return found.Count == 1 ? (object)Dom.Wrap(found[0]) : new HtmlElementCollection(() => found);
    }

    public IEnumerator GetEnumerator()
    {
      return Items.Select(Dom.Wrap).ToList().GetEnumerator();
    }

    static object At(List<HtmlNode> list, int i)
    {
      return i >= 0 && i < list.Count ? Dom.Wrap(list[i]) : null;
    }

    static bool IsMissing(object o)
    {
      return o == null || o is Missing || o is DBNull;
    }

    static bool AsIndex(object o, out int i)
    {
      i = -1;
      if (IsMissing(o) || o is string || !(o is IConvertible))
        return false;
      i = Convert.ToInt32(o);
      return true;
    }
  }

  internal static class Dom
  {
    /// <summary>Номер изменения DOM: живые коллекции сверяются с ним.</summary>
    internal static int Version;

    static readonly ConditionalWeakTable<HtmlNode, IHTMLElement> wrappers = new ConditionalWeakTable<HtmlNode, IHTMLElement>();

    static readonly HashSet<string> hidden = Set("head script style title meta link base template noscript xml");
    static readonly HashSet<string> blocks = Set(
      "address article aside blockquote body caption center dd details dialog dir div dl dt fieldset figcaption figure " +
      "footer form frameset h1 h2 h3 h4 h5 h6 header hgroup hr html legend li listing main menu nav ol plaintext pre " +
      "section summary table ul xmp tr");
    static readonly HashSet<string> preformatted = Set("pre listing xmp plaintext textarea");
    static readonly HashSet<string> voids = Set("area base basefont br col embed frame hr img input isindex keygen link meta param source track wbr");
    static readonly HashSet<string> rawText = Set("script style xmp plaintext");

    static HashSet<string> Set(string names)
    {
      return new HashSet<string>(names.Split(' '), StringComparer.OrdinalIgnoreCase);
    }

    internal static IHTMLElement Wrap(HtmlNode node)
    {
      return node == null ? null : wrappers.GetValue(node, Create);
    }

    static IHTMLElement Create(HtmlNode n)
    {
      switch (n.Name)
      {
        case "p": return new HtmlParaElement(n);
        case "h1": case "h2": case "h3": case "h4": case "h5": case "h6": return new HtmlHeaderElement(n);
        case "table": return new HTMLTableClass(n);
        case "tr": return new HtmlTableRow(n);
        case "td": case "th": return new HtmlTableCell(n);
        case "a": return new HtmlAnchorElement(n);
        case "img": return new HtmlImgElement(n);
        case "div": return new HtmlDivElement(n);
        default: return new HtmlElement(n);
      }
    }

    /// <summary>Разбор текста документа; недостающие html/body достраиваются, как это делает MSHTML.</summary>
    internal static HtmlDocument Parse(string html)
    {
      var doc = new HtmlDocument();
      doc.LoadHtml(html);
      if (Body(doc) == null)
      {
        HtmlNode root = doc.DocumentNode.Element("html");
        if (root == null)
        {
          root = doc.CreateElement("html");
          foreach (HtmlNode child in doc.DocumentNode.ChildNodes.ToList())
            if (child.NodeType != HtmlNodeType.Comment || !child.OuterHtml.StartsWith("<!DOCTYPE", StringComparison.OrdinalIgnoreCase))
            {
              child.Remove();
              root.AppendChild(child);
            }
          doc.DocumentNode.AppendChild(root);
        }
        HtmlNode body = doc.CreateElement("body");
        foreach (HtmlNode child in root.ChildNodes.ToList())
          if (!(child.NodeType == HtmlNodeType.Element && (child.Name == "head" || hidden.Contains(child.Name))))
          {
            child.Remove();
            body.AppendChild(child);
          }
        root.AppendChild(body);
      }
      Version++;
      return doc;
    }

    internal static HtmlNode Body(HtmlDocument doc)
    {
      return doc.DocumentNode.Descendants("body").FirstOrDefault();
    }

    internal static string TagName(HtmlNode n)
    {
      return n.Name.ToUpperInvariant();
    }

    internal static IEnumerable<HtmlNode> ElementChildren(HtmlNode n)
    {
      return n.ChildNodes.Where(c => c.NodeType == HtmlNodeType.Element);
    }

    internal static IEnumerable<HtmlNode> AllElements(HtmlNode n)
    {
      return n.Descendants().Where(c => c.NodeType == HtmlNodeType.Element);
    }

    /// <summary>Строки таблицы, как table.rows в MSHTML: сначала thead, затем tbody и строки без секции, в конце tfoot.</summary>
    internal static IEnumerable<HtmlNode> Rows(HtmlNode table)
    {
      var head = new List<HtmlNode>();
      var body = new List<HtmlNode>();
      var foot = new List<HtmlNode>();
      foreach (HtmlNode child in ElementChildren(table))
      {
        if (child.Name == "tr")
          body.Add(child);
        else if (child.Name == "thead" || child.Name == "tbody" || child.Name == "tfoot")
          (child.Name == "thead" ? head : child.Name == "tfoot" ? foot : body).AddRange(ElementChildren(child).Where(r => r.Name == "tr"));
      }
      return head.Concat(body).Concat(foot);
    }

    internal static IEnumerable<HtmlNode> Cells(HtmlNode row)
    {
      return ElementChildren(row).Where(c => c.Name == "td" || c.Name == "th");
    }

    internal static string GetAttribute(HtmlNode n, string name)
    {
      string value = n.GetAttributeValue(name, null);
      return value == null ? "" : HtmlEntity.DeEntitize(value);
    }

    static readonly ConditionalWeakTable<HtmlDocument, string> urls = new ConditionalWeakTable<HtmlDocument, string>();

    internal static void SetUrl(HtmlDocument doc, string url)
    {
      urls.Remove(doc);
      if (url != null)
        urls.Add(doc, url);
    }

    /// <summary>Адрес из атрибута, как его дает MSHTML: полный, относительно url документа.</summary>
    internal static string Href(HtmlNode n, string name)
    {
      string value = GetAttribute(n, name), url;
      Uri uri;
      return value != "" && urls.TryGetValue(n.OwnerDocument, out url) && Uri.TryCreate(new Uri(url), value, out uri) ? uri.AbsoluteUri : value;
    }

    internal static void SetAttribute(HtmlNode n, string name, string value)
    {
      n.SetAttributeValue(name, (value ?? "").Replace("&", "&amp;").Replace("\"", "&quot;"));
      Version++;
    }

    // ---- innerText ----

    enum Kind { Text, Pre, Break, Tab, Lines }

    struct Item
    {
      public Kind Kind;
      public string Text;
      public int Lines;
    }

    internal static string InnerText(HtmlNode n)
    {
      var items = new List<Item>();
      bool pre = false;
      for (HtmlNode p = n; p != null; p = p.ParentNode)
        pre |= preformatted.Contains(p.Name);
      foreach (HtmlNode child in n.ChildNodes)
        Collect(child, items, pre);

      var sb = new StringBuilder();
      int lines = 0;
      foreach (Item item in items)
      {
        if (item.Kind == Kind.Lines)
        {
          lines = Math.Max(lines, item.Lines);
          continue;
        }
        string text = item.Text;
        if (item.Kind == Kind.Text && (sb.Length == 0 || lines > 0 || EndsWith(sb, ' ') || EndsWith(sb, '\n') || EndsWith(sb, '\t')))
          text = text.TrimStart(' ');
        if (text.Length == 0)
          continue;
        if (lines > 0 && sb.Length > 0)
        {
          TrimEnd(sb);
          for (int i = 0; i < lines; i++)
            sb.Append("\r\n");
        }
        lines = 0;
        if (item.Kind == Kind.Break || item.Kind == Kind.Tab)
          TrimEnd(sb);
        sb.Append(text);
      }
      TrimEnd(sb);
      return sb.ToString();
    }

    static void Collect(HtmlNode n, List<Item> items, bool pre)
    {
      switch (n.NodeType)
      {
        case HtmlNodeType.Text:
          string text = HtmlEntity.DeEntitize(((HtmlTextNode)n).Text);
          if (pre)
            items.Add(new Item { Kind = Kind.Pre, Text = Regex.Replace(text, "\r?\n", "\r\n") });
          else
            items.Add(new Item { Kind = Kind.Text, Text = Regex.Replace(text, "[ \t\r\n\f]+", " ") });
          return;
        case HtmlNodeType.Element:
          string name = n.Name;
          if (hidden.Contains(name))
            return;
          if (name == "br")
          {
            items.Add(new Item { Kind = Kind.Break, Text = "\r\n" });
            return;
          }
          int lines = name == "p" ? 2 : blocks.Contains(name) ? 1 : 0;
          if (lines > 0)
            items.Add(new Item { Kind = Kind.Lines, Lines = lines });
          bool childPre = pre || preformatted.Contains(name);
          bool cell = name == "td" || name == "th";
          int start = items.Count;
          foreach (HtmlNode child in n.ChildNodes)
            Collect(child, items, childPre);
          if (cell)
          {
            // Переводы строк от абзацев в начале и в конце ячейки за её пределы не выходят.
            while (items.Count > start && items[items.Count - 1].Kind == Kind.Lines)
              items.RemoveAt(items.Count - 1);
            while (items.Count > start && items[start].Kind == Kind.Lines)
              items.RemoveAt(start);
            if (n.ParentNode != null && Cells(n.ParentNode).LastOrDefault() != n)
              items.Add(new Item { Kind = Kind.Tab, Text = "\t" });
          }
          if (lines > 0)
            items.Add(new Item { Kind = Kind.Lines, Lines = lines });
          return;
      }
    }

    static bool EndsWith(StringBuilder sb, char c)
    {
      return sb.Length > 0 && sb[sb.Length - 1] == c;
    }

    static void TrimEnd(StringBuilder sb)
    {
      int end = sb.Length;
      while (end > 0 && sb[end - 1] == ' ')
        end--;
      sb.Length = end;
    }

    internal static void SetInnerText(HtmlNode n, string value)
    {
      string encoded = Encode(value ?? "");
      n.InnerHtml = Regex.Replace(encoded, "\r\n|\r|\n", "<br>");
      Version++;
    }

    // ---- innerHTML / outerHTML ----

    internal static string InnerHtml(HtmlNode n)
    {
      var sb = new StringBuilder();
      foreach (HtmlNode child in n.ChildNodes)
        Write(sb, child);
      return sb.ToString();
    }

    internal static string OuterHtml(HtmlNode n)
    {
      var sb = new StringBuilder();
      Write(sb, n);
      return sb.ToString();
    }

    internal static void SetInnerHtml(HtmlNode n, string value)
    {
      n.InnerHtml = value ?? "";
      Version++;
    }

    /// <summary>Замена элемента разобранным текстом (el.outerHTML = ...).</summary>
    internal static void SetOuterHtml(HtmlNode n, string value)
    {
      HtmlNode parent = n.ParentNode;
      if (parent == null)
        throw new InvalidOperationException("outerHTML: у элемента нет родителя.");
      HtmlNode holder = n.OwnerDocument.CreateElement("div");
      holder.InnerHtml = value ?? "";
      foreach (HtmlNode child in holder.ChildNodes.ToList())
      {
        child.Remove();
        parent.InsertBefore(child, n);
      }
      n.Remove();
      Version++;
    }

    static void Write(StringBuilder sb, HtmlNode n)
    {
      switch (n.NodeType)
      {
        case HtmlNodeType.Text:
          string text = ((HtmlTextNode)n).Text;
          sb.Append(n.ParentNode != null && rawText.Contains(n.ParentNode.Name) ? text : Encode(HtmlEntity.DeEntitize(text)));
          return;
        case HtmlNodeType.Comment:
          string comment = ((HtmlCommentNode)n).Comment;
          // Условные пометки Word "<![if ...]>"/"<![endif]>" MSHTML разбирает сам и в DOM не оставляет.
          if (!(comment.StartsWith("<![", StringComparison.Ordinal) && !comment.StartsWith("<![CDATA[", StringComparison.Ordinal)))
            sb.Append(comment);
          return;
        case HtmlNodeType.Element:
          string name = n.OriginalName.ToUpperInvariant();
          sb.Append('<').Append(name);
          foreach (HtmlAttribute a in n.Attributes)
          {
            string value = HtmlEntity.DeEntitize(a.Value ?? "").Replace("&", "&amp;");
            sb.Append(' ').Append(a.OriginalName).Append('=');
            if (Regex.IsMatch(value, @"^[\w\-.:]+$"))
              sb.Append(value);
            else
              sb.Append('"').Append(value.Replace("\"", "&quot;")).Append('"');
          }
          sb.Append('>');
          if (voids.Contains(n.Name))
            return;
          foreach (HtmlNode child in n.ChildNodes)
            Write(sb, child);
          sb.Append("</").Append(name).Append('>');
          return;
        default:
          foreach (HtmlNode child in n.ChildNodes)
            Write(sb, child);
          return;
      }
    }

    static string Encode(string text)
    {
      return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\u00A0", "&nbsp;");
    }
  }
}

/*
 * Turns the root node of a Word XML document into lookup tables and formatting wrappers for the
 * checks that read it. Init must run first, with a manager from CreateManager. It fills key/value
 * pairs from tables in the child parts selected by MAIN_WORK_INFO, then document properties,
 * fonts, list definitions, lists, styles and the w:docPr ids; every table stays null until then.
 * Nested TNode classes pair an XmlNode with that manager and read attributes, mostly returning an
 * empty string or -1 when something is missing. GetTab and GetFont search direct formatting, then
 * the named style, then its w:basedOn style, then the default paragraph style, and the static
 * helpers gather text and nodes recursively.
 */
using System;
using System.Xml;
using System.Collections;
using System.Xml.XPath;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TRootDocPart : TDocPart
  {
    /// <summary>
    /// Passed to the inherited GetChildren to pick the parts whose tables feed MainWorkInfo.
    /// </summary>
    private const int MAIN_WORK_INFO = 11;

    /// <summary>
    /// Set by Init; every prefixed XPath query on the root node uses it, so it must be set before
    /// the Init* steps run.
    /// </summary>
    XmlNamespaceManager Manager;

    /// <summary>
    /// Keyed by property element name without the "o:" prefix, valued by that element's inner XML.
    /// </summary>
    SortedList document_properties;

    #region Main work info
    /// <summary>
    /// Pairs a node with the namespace manager needed for prefixed XPath on it; the constructor
    /// throws ArgumentNullException for either null, so a wrapper built around a failed
    /// SelectSingleNode throws immediately.
    /// </summary>
    public class TNode
    {
      private System.Xml.XmlNode node;
      private System.Xml.XmlNamespaceManager manager;

      public TNode(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
      {
        if (node == null)
          throw new ArgumentNullException("node");

        if (manager == null)
          throw new ArgumentNullException("manager");

        this.node = node;
        this.manager = manager;
      }

      public System.Xml.XmlNode Node
      {
        get
        {
          return node;
        }
      }

      public System.Xml.XmlNamespaceManager Manager
      {
        get
        {
          return manager;
        }
      }
    }

    /// <summary>
    /// The indexer casts with "as", so any stored item that is not a TNode reads back as null.
    /// </summary>
    public class TNodes : ArrayList
    {
      public void Add(TNode Node)
      {
        base.Add(Node);
      }

      public void Add(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
      {
        base.Add(new TNode(node, manager));
      }

      public new TNode this[int index]
      {
        get
        {
          return base[index] as TNode;
        }
      }
    }

    /// <summary>
    /// Key is the text of a row's first cell, value the text of its second; a later row with the
    /// same key overwrites the earlier value.
    /// </summary>
    SortedList main_work_info;


    internal SortedList MainWorkInfo
    {
      get
      {
        return main_work_info;
      }
    }

    internal SortedList DocumentProperties
    {
      get
      {
        return document_properties;
      }
    }
    #endregion Main work info


    #region TNodeFonts
    /// <summary>
    /// Equality and hash code depend only on name, so wrappers of two different nodes with the same
    /// w:name compare equal.
    /// </summary>
    public class TNodeFont : TNode
    {
      public TNodeFont(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
      }

      /// <summary>
      /// A missing w:name makes the attribute indexer return null, InnerText then throws, and the
      /// catch turns that into an empty string; the attribute getters below use the same pattern.
      /// </summary>
      public string name
      {
        get
        {
          try
          {
            return Node.Attributes["w:name"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }

      public override bool Equals(object obj)
      {
        TNodeFont Font = obj as TNodeFont;
        if (Font == null)
          return false;

        return name.Equals(Font.name);
      }

      public override int GetHashCode()
      {
        return name.GetHashCode();
      }
    }

    public class TNodeDefaultFonts : TNode
    {
      public TNodeDefaultFonts(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
      }
    }

    /// <summary>
    /// Sorted by font name; SortedList.Add throws on a duplicate key, which is why InitFonts checks
    /// ContainsKey and calls the inherited Add(key, value) instead of this Add.
    /// </summary>
    public class TNodeFonts : SortedList
    {
      private TNodeDefaultFonts default_fonts;

      public void Add(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
      {
        TNodeFont Font = new TNodeFont(node, manager);
        base.Add(Font.name, Font);
      }

      public void AddDefault(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
      {
        default_fonts = new TNodeDefaultFonts(node, manager);
      }

      public TNodeDefaultFonts DefaultFonts
      {
        get
        {
          return default_fonts;
        }
      }
      /// <summary>
      /// SortedList returns null for an absent key; the catch also turns a null key's exception
      /// into null.
      /// </summary>
      public TRootDocPart.TNodeFont this[string name]
      {
        get
        {
          try
          {
            return base[name] as TNodeFont;
          }
          catch
          {
            return null;
          }
        }
      }
    }
    #endregion TNodeFonts

    #region TNodeList
    public class TNodeListDef : TNode
    {
      public TNodeListDef(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
      }

      public string listDefId
      {
        get
        {
          try
          {
            return Node.Attributes["w:listDefId"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }
    }

    /// <summary>
    /// Keyed by listDefId; two entries with the same id, or two without one (both keyed by an empty
    /// string), make Add throw ArgumentException, and InitLists does not catch it.
    /// </summary>
    public class TNodeListDefs : SortedList
    {
      public void Add(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
      {
        TNodeListDef ListDef = new TNodeListDef(node, manager);
        base.Add(ListDef.listDefId, ListDef);
      }

      public TRootDocPart.TNodeListDef this[string listDefId]
      {
        get
        {
          try
          {
            return base[listDefId] as TNodeListDef;
          }
          catch
          {
            return null;
          }
        }
      }
    }

    public class TNodeList : TNode
    {
      public TNodeList(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
      }

      public string ilfo
      {
        get
        {
          try
          {
            return Node.Attributes["w:ilfo"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }
    }

    /// <summary>
    /// Keyed by ilfo, with the same duplicate-key behaviour as TNodeListDefs.
    /// </summary>
    public class TNodeLists : SortedList
    {
      public void Add(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
      {
        TNodeList List = new TNodeList(node, manager);
        base.Add(List.ilfo, List);
      }

      public TRootDocPart.TNodeList this[string ilfo]
      {
        get
        {
          try
          {
            return base[ilfo] as TNodeList;
          }
          catch
          {
            return null;
          }
        }
      }
    }
    #endregion TNodeList

    #region TNodeStyle
    public class TNodeStyle : TNode
    {
      public TNodeStyle(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
      }

      public string type
      {
        get
        {
          try
          {
            return Node.Attributes["w:type"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }

      public string styleId
      {
        get
        {
          try
          {
            return Node.Attributes["w:styleId"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }

      public string _default
      {
        get
        {
          try
          {
            return Node.Attributes["w:default"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }

      /// <summary>
      /// Read from the w:val attribute of the w:name child, not from an attribute on the style node
      /// itself.
      /// </summary>
      public string name
      {
        get
        {
          try
          {
            return Node.SelectSingleNode("w:name", Manager).Attributes["w:val"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }

      public string uiName
      {
        get
        {
          try
          {
            return Node.SelectSingleNode("wx:uiName", Manager).Attributes["wx:val"].InnerText;
          }
          catch
          {
            return String.Empty;
          }
        }
      }

      /// <summary>
      /// Builds a new wrapper on every call; if the style has no w:pPr the TNode constructor throws
      /// rather than returning null, which GetTab relies on its catch to absorb.
      /// </summary>
      public TNode_pPr pPr
      {
        get
        {
          return new TNode_pPr(Node.SelectSingleNode("w:pPr", Manager), Manager);
        }
      }


      public TNode_rPr rPr
      {
        get
        {
          return new TNode_rPr(Node.SelectSingleNode("w:rPr", Manager), Manager);
        }
      }

      public TNodeStyle get_basedOn(TRootDocPart RootDocPart)
      {
        return RootDocPart.Styles[Node.SelectSingleNode("w:basedOn", Manager).Attributes["w:val"].InnerText];
      }

    }

    /// <summary>
    /// Keyed by styleId, kept in sorted key order rather than document order.
    /// </summary>
    public class TNodeStyles : SortedList
    {
      public void Add(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
      {
        TNodeStyle Style = new TNodeStyle(node, manager);
        base.Add(Style.styleId, Style);
      }

      public TRootDocPart.TNodeStyle this[string styleId]
      {
        get
        {
          try
          {
            return base[styleId] as TNodeStyle;
          }
          catch
          {
            return null;
          }
        }
      }

      /// <summary>
      /// GetKey returns the key at that sorted position, so Styles[0] is the style with the
      /// smallest styleId; an out-of-range index throws inside and yields null.
      /// </summary>
      public TRootDocPart.TNodeStyle this[int Number]
      {
        get
        {
          try
          {
            return base[GetKey(Number)] as TNodeStyle;
          }
          catch
          {
            return null;
          }
        }
      }
    }
    #endregion TNodeStyle

    #region TNodeDocPr
    public class TNodeDocPr : TNode
    {
      private Trsids _rsids;

      public TNodeDocPr(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
      }

      /// <summary>
      /// When there is no wsp:rsidRoot, _rsids stays null and rsids returns null; otherwise each
      /// wsp:rsid value is added, and a repeated value makes SortedList.Add throw.
      /// </summary>
      public void Init(System.Xml.XmlNamespaceManager Manager)
      {
        XmlNode rsidRoot = Node.SelectSingleNode("wsp:rsids/wsp:rsidRoot", Manager);
        if (rsidRoot != null)
        {
          _rsids = new Trsids(rsidRoot.Attributes["wsp:val"].InnerText);
          foreach (XmlElement rsid in Node.SelectNodes("wsp:rsids/wsp:rsid", Manager))
            _rsids.Add(rsid.Attributes["wsp:val"].InnerText);

        }
      }

      public Trsids rsids
      {
        get
        {
          return _rsids;
        }
      }

      /// <summary>
      /// Set of strings in which each key is also its value, so the indexer returns the same string
      /// or null when absent.
      /// </summary>
      public class Trsids : SortedList
      {
        string _rsidRoot;

        public Trsids(string _rsidRoot)
        {
          this._rsidRoot = _rsidRoot;
        }

        public void Add(string rsid)
        {
          base.Add(rsid, rsid);
        }

        public new string this[string rsid]
        {
          get
          {
            return (string)base[rsid];
          }
        }

        public string rsidRoot
        {
          get
          {
            return _rsidRoot;
          }
        }

      }
    }
    #endregion TNodeDocPr

    #region TNode_p & TNode_r
    public class TNode_p : TNode
    {
      /// <summary>
      /// Caches pPr, or null when the paragraph has none, and wraps the first w:r child; with no
      /// w:r the run wrapper wraps the paragraph itself, so r is never null.
      /// </summary>
      public TNode_p(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
        System.Xml.XmlNamespaceManager Manager = manager;

        if (node.SelectSingleNode("w:pPr", manager) != null)
          _pPr = new TNode_pPr(node.SelectSingleNode("w:pPr", manager), manager);

        _r = new TNode_r(node.SelectSingleNode("w:r", Manager) ?? node, manager);
      }

      private TNode_r _r;
      private TNode_pPr _pPr;

      public TNode_r r
      {
        get
        {
          return _r;
        }
      }

      public TNode_pPr pPr
      {
        get
        {
          return _pPr;
        }
      }

      /// <summary>
      /// Collects w:r elements at any depth through GetNodes, which stops descending at each match.
      /// </summary>
      public ArrayList GetR(XmlNamespaceManager Manager)
      {
        return GetNodes(Node, "w:r");
      }
    }

    public class TNode_r : TNode
    {
      private TNode_rPr _rPr;

      /// <summary>
      /// rPr stays null when the run has no w:rPr child.
      /// </summary>
      public TNode_r(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
        if (node.SelectSingleNode("w:rPr", manager) != null)
          _rPr = new TNode_rPr(node.SelectSingleNode("w:rPr", manager), manager);
      }

      public TNode_rPr rPr
      {
        get
        {
          return _rPr;
        }
      }

      /// <summary>
      /// True when the run has at least one direct w:footnote child.
      /// </summary>
      public bool IsFootnote
      {
        get
        {
          return Node.SelectNodes("w:footnote", Manager).Count > 0;
        }
      }

      public string t
      {
        get
        {
          try
          {
            return Node.SelectSingleNode("w:t", Manager).InnerText;
          }
          catch
          {
            return String.Empty;
          }

        }
      }

      /// <summary>
      /// Creates a new paragraph wrapper on each call; throws when the node has no parent.
      /// </summary>
      public TNode_p Parent
      {
        get
        {
          return new TNode_p(Node.ParentNode, Manager);
        }
      }
    }
    #endregion TNode_p & TNode_r

    #region TNode_pPr
    public class TNode_pPr : TNode
    {
      /// <summary>
      /// Returned by GetTabExact when no first-line indent is found, so a stored 0 or a negative
      /// value still counts as found.
      /// </summary>
      private const int NOT_EXISTS = -10000;

      public TNode_pPr(System.Xml.XmlNode node, System.Xml.XmlNamespaceManager manager)
        : base(node, manager)
      {
      }

      /// <summary>
      /// Returns null when absent, unlike TNodeStyle.rPr, which throws.
      /// </summary>
      public TRootDocPart.TNode_rPr rPr
      {
        get
        {
          if (Node.SelectSingleNode("w:rPr", Manager) == null)
            return null;

          return new TNode_rPr(Node.SelectSingleNode("w:rPr", Manager), Manager);
        }
      }

      public XmlNode spacing
      {
        get
        {
          return Node.SelectSingleNode("w:spacing", Manager);
        }
      }

      /// <summary>
      /// No catch here: a missing w:spacing or w:line, or non-integer text, throws to the caller.
      /// </summary>
      public int spacing_line
      {
        get
        {
          return int.Parse(spacing.Attributes["w:line"].InnerText);
        }
      }

      public XmlNode ind
      {
        get
        {
          return Node.SelectSingleNode("w:ind", Manager);
        }
      }

      /// <summary>
      /// Node is a w:pPr. The search order is the paragraph's own w:ind, then its w:pStyle style,
      /// then that style's w:basedOn, then the default paragraph style, and finally 0. Example: no
      /// w:ind here and pStyle "2" whose pPr has w:first-line="720" gives 720. Any exception in the
      /// first three steps (unknown style id, style without pPr, no basedOn) is swallowed and the
      /// search drops to the default style.
      /// </summary>
      public int GetTab(TRootDocPart RootDocPart)
      {
        //в первую очередь проверяем сам параграф
        int tab;
        try
        {
          tab = GetTabExact(Node);
          if (tab != NOT_EXISTS)
            return tab;

          //во вторую очередь проверяем параграф по стилю
          XmlNode pStyle = Node.SelectSingleNode("w:pStyle", Manager);
          if (pStyle != null)
          {
            TNodeStyle StyleNode = RootDocPart.Styles[pStyle.Attributes["w:val"].InnerText];

            tab = GetTabExact(StyleNode.pPr.Node);
            if (tab != NOT_EXISTS)
              return tab;

            // Only one basedOn level is checked; if this style has no w:basedOn the call throws
            // and control goes to the default-style step.
            StyleNode = StyleNode.get_basedOn(RootDocPart);

            tab = GetTabExact(StyleNode.pPr.Node);
            if (tab != NOT_EXISTS)
              return tab;

            //окажемся здесь в том случае
            //если был определен pStyle
            //во всех остальных случаях работаем с normal                    
          }
        }
        catch
        {
        }

        // GetNormalStyle returns null only when there are no styles, which the null check covers.
        TNodeStyle NormalStyle = GetNormalStyle(RootDocPart);
        int normal = GetTabExact(NormalStyle == null ? null : NormalStyle.Node.SelectSingleNode("w:pPr", Manager));
        if (normal == NOT_EXISTS)
          return 0;

        return normal;

      }

      private int GetTabExact(XmlNode _node)
      {
        XmlNode ind = _node == null ? null : _node.SelectSingleNode("w:ind", Manager);
        if (ind == null)
          return NOT_EXISTS;

        XmlAttribute firstLine = ind.Attributes["w:first-line"];
        if (firstLine == null)
          return NOT_EXISTS;

        return int.Parse(firstLine.InnerText);
      }
    }
    #endregion TNode_pPr

    #region TNode_rPr
    public class TNode_rPr : TNode
    {
      public TNode_rPr(XmlNode node, XmlNamespaceManager manager)
        : base(node, manager)
      {
      }

      /// <summary>
      /// -1 when w:sz or its w:val is missing or not an integer; sz_cs follows the same rule for
      /// w:sz-cs.
      /// </summary>
      public int sz
      {
        get
        {
          try
          {
            return int.Parse(Node.SelectSingleNode("w:sz", Manager).Attributes["w:val"].InnerText);
          }
          catch
          {
            return -1;
          }
        }
      }

      public int sz_cs
      {
        get
        {
          try
          {
            return int.Parse(Node.SelectSingleNode("w:sz-cs", Manager).Attributes["w:val"].InnerText);
          }
          catch
          {
            return -1;
          }
        }
      }
      /// <summary>
      /// Node is a run's w:rPr. The search order is its own wx:font, its w:rStyle style and that
      /// style's basedOn, then the paragraph's pPr/rPr, the paragraph's w:pStyle style and its
      /// basedOn, and finally the default paragraph style's rPr. It returns an empty string when
      /// none has a font. Exceptions in the earlier steps are swallowed, as in GetTab.
      /// </summary>
      public string GetFont(TRootDocPart RootDocPart)
      {
        //в первую очередь проверяем сам параграф

        try
        {
          string font = GetFontExact(Node);
          if (font.Length > 0)
            return font;

          XmlNode rStyle = Node.SelectSingleNode("w:rStyle", Manager);
          if (rStyle != null)
          {
            TNodeStyle StyleNode = RootDocPart.Styles[rStyle.Attributes["w:val"].InnerText];

            font = GetFontExact(StyleNode.rPr.Node);
            if (font.Length > 0)
              return font;

            StyleNode = StyleNode.get_basedOn(RootDocPart);
            font = GetFontExact(StyleNode.rPr.Node);
            if (font.Length > 0)
              return font;
          }

          // Two levels up from w:rPr is the element holding the run (rPr, then r, then p), which
          // is wrapped as the paragraph.
          TNode_p parent = new TNode_p(Node.ParentNode.ParentNode, Manager);

          // Short-circuit evaluation keeps parent.pPr.rPr from being read when the paragraph has
          // no pPr.
          font = (parent.pPr == null || parent.pPr.rPr == null) ? string.Empty : GetFontExact(parent.pPr.rPr.Node);
          if (font.Length > 0)
            return font;

          //во вторую очередь проверяем параграф по стилю

          XmlNode pStyle = parent.pPr == null ? null : parent.pPr.Node.SelectSingleNode("w:pStyle", Manager);
          if (pStyle != null)
          {
            TNodeStyle StyleNode = RootDocPart.Styles[pStyle.Attributes["w:val"].InnerText];

            font = GetFontExact(StyleNode.rPr.Node);
            if (font.Length > 0)
              return font;

            StyleNode = StyleNode.get_basedOn(RootDocPart);

            font = GetFontExact(StyleNode.rPr.Node);
            if (font.Length > 0)
              return font;

            //окажемся здесь в том случае
            //если был определен pStyle
            //во всех остальных случаях работаем с normal                    
          }
        }
        catch
        {
        }

        // Same last step as GetTab: the default paragraph style's own w:rPr, or an empty string if
        // it has none.
        TNodeStyle NormalStyle = GetNormalStyle(RootDocPart);
        return GetFontExact(NormalStyle == null ? null : NormalStyle.Node.SelectSingleNode("w:rPr", Manager));
      }

      private string GetFontExact(XmlNode _node)
      {
        XmlNode font = _node == null ? null : _node.SelectSingleNode("wx:font", Manager);
        if (font == null)
          return string.Empty;

        return font.Attributes["wx:val"].InnerText;
      }
    }
    #endregion TNode_rPr

    public TRootDocPart()
      : base(null, 1, 1)
    {
    }


    #region Internal members
    /// <summary>
    /// Lookup tables built by Init; each is null until Init runs.
    /// </summary>
    TNodeFonts fonts;
    TNodeListDefs list_defs;
    TNodeLists lists;
    TNodeStyles styles;
    TNodeDocPr doc_pr;

    internal TNodeFonts Fonts
    {
      get
      {
        return fonts;
      }
    }

    internal TNodeListDefs ListDefs
    {
      get
      {
        return list_defs;
      }
    }

    internal TNodeLists Lists
    {
      get
      {
        return lists;
      }
    }

    internal TNodeStyles Styles
    {
      get
      {
        return styles;
      }
    }

    internal TNodeDocPr DocPr
    {
      get
      {
        return doc_pr;
      }
    }
    #endregion Internal members

    /// <summary>
    /// Steps run in this order. InitMainWorkInfo throws TableMissedException for a part without
    /// w:tbl before the later tables exist, leaving them null. Styles must be filled before GetTab,
    /// GetFont or get_basedOn are used, since they read RootDocPart.Styles.
    /// </summary>
    internal void Init(XmlNamespaceManager Manager)
    {
      this.Manager = Manager;

      InitMainWorkInfo();
      InitDocumentProperties();
      InitFonts();
      InitLists();
      InitStyles();
      InitDocPr();
    }

    /// <summary>
    /// Each row's cells are read as text. Rows with fewer than two cells are skipped and cells
    /// after the second are ignored, so a row "A | B | C" stores A → B. All parts write into the
    /// same table.
    /// </summary>
    private void InitMainWorkInfo()
    {
      main_work_info = new SortedList();
      foreach (TDocPart Part in GetChildren(MAIN_WORK_INFO))
      {
        if (Part.Node.SelectSingleNode("w:tbl", Manager) == null)
          throw new TableMissedException(
            "Пропущена таблица данных, проверьте корректность структуры документа");


        // Only direct w:tr rows of the first w:tbl in each part are read, though GetText of a cell
        // includes all text nested inside it.
        foreach (XmlElement el in Part.Node.SelectSingleNode("w:tbl", Manager).SelectNodes("w:tr", Manager))
        {
          ArrayList cells = new ArrayList();

          foreach (XmlElement t in el.SelectNodes("w:tc", Manager))
            cells.Add(GetText(t));

          if (cells.Count >= 2)
          {
            if (!main_work_info.ContainsKey(cells[0]))
              main_work_info.Add(cells[0], cells[1]);
            else
              main_work_info[cells[0]] = cells[1];
          }
        }
      }
    }

    /// <summary>
    /// Each child of o:DocumentProperties becomes an entry; for example o:Title is stored under
    /// "Title" with its inner XML as value.
    /// </summary>
    private void InitDocumentProperties()
    {
      document_properties = new SortedList();
      foreach (XmlElement docprop in Node.SelectSingleNode("o:DocumentProperties", Manager))
        document_properties.Add(docprop.Name.Replace("o:", ""), docprop.InnerXml);
    }

    /// <summary>
    /// The default-fonts node must exist, since the wrapper constructor throws on null; for
    /// repeated font names the first node is kept.
    /// </summary>
    private void InitFonts()
    {
      fonts = new TNodeFonts();
      fonts.AddDefault(Node.SelectSingleNode("w:fonts/w:defaultFonts", Manager), Manager);

      foreach (XmlElement font in Node.SelectNodes("w:fonts/w:font", Manager))
      {
        TNodeFont Font = new TNodeFont(font, Manager);
        if (!fonts.ContainsKey(Font.name))
          fonts.Add(Font.name, Font);

      }
    }

    /// <summary>
    /// List definitions and lists are read separately from the same w:lists element, keyed by
    /// listDefId and ilfo.
    /// </summary>
    private void InitLists()
    {
      list_defs = new TNodeListDefs();
      foreach (XmlElement ListDef in Node.SelectNodes("w:lists/w:listDef", Manager))
        list_defs.Add(ListDef, Manager);

      lists = new TNodeLists();
      foreach (XmlElement List in Node.SelectNodes("w:lists/w:list", Manager))
        lists.Add(List, Manager);
    }

    private void InitStyles()
    {
      styles = new TNodeStyles();
      foreach (XmlElement style in Node.SelectNodes("w:styles/w:style", Manager))
        styles.Add(style, Manager);
    }

    /// <summary>
    /// Takes the first style in sorted styleId order whose w:type is "paragraph" and w:default is
    /// "on"; otherwise the style with the smallest styleId, or null when there are no styles.
    /// </summary>
    private static TNodeStyle GetNormalStyle(TRootDocPart RootDocPart)
    {
      foreach (TNodeStyle Style in RootDocPart.Styles.Values)
        if (Style.type == "paragraph" && Style._default == "on")
          return Style;

      return RootDocPart.Styles[0];
    }

    /// <summary>
    /// Requires a w:docPr element; without one the wrapper constructor throws
    /// ArgumentNullException.
    /// </summary>
    private void InitDocPr()
    {
      doc_pr = new TNodeDocPr(Node.SelectSingleNode("w:docPr", Manager), Manager);
      doc_pr.Init(Manager);
    }

    /// <summary>
    /// Binds the prefixes used by every XPath query in this class to the document's own name table.
    /// </summary>
    public static XmlNamespaceManager CreateManager(XmlDocument xmlDocument)
    {
      XPathNavigator nav = xmlDocument.CreateNavigator();
      XmlNamespaceManager manager = new XmlNamespaceManager(nav.NameTable);
      manager.AddNamespace("w", "http://schemas.microsoft.com/office/word/2003/wordml");
      manager.AddNamespace("v", "urn:schemas-microsoft-com:vml");
      manager.AddNamespace("w10", "urn:schemas-microsoft-com:office:word");
      manager.AddNamespace("sl", "http://schemas.microsoft.com/schemaLibrary/2003/core");
      manager.AddNamespace("aml", "http://schemas.microsoft.com/aml/2001/core");
      manager.AddNamespace("wx", "http://schemas.microsoft.com/office/word/2003/auxHint");
      manager.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
      manager.AddNamespace("dt", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882");
      manager.AddNamespace("wsp", "http://schemas.microsoft.com/office/word/2003/wordml/sp2");
      manager.AddNamespace("aml", "http://schemas.microsoft.com/aml/2001/core");

      return manager;
    }

    /// <summary>
    /// Concatenated text of all leaf nodes under node, trimmed at both ends.
    /// </summary>
    public static string ExtractHeader(XmlNode node, XmlNamespaceManager Manager)
    {
      return GetText(node).Trim();
    }

    /// <summary>
    /// Walks the children depth-first. A child whose qualified name (prefix included) equals name
    /// contributes its whole text and is not searched further; other children are searched
    /// recursively. The node passed in is never tested itself. Example: name "w:t" gathers the text
    /// of every w:t element in document order.
    /// </summary>
    public static string Extract(XmlNode node, XmlNamespaceManager Manager, string name)
    {
      string text = String.Empty;

      foreach (XmlNode cn in node.ChildNodes)
      {
        if (cn.Name == name)
          text += GetText(cn);

        else
          text += Extract(cn, Manager, name);
      }

      return text;
    }

    /// <summary>
    /// Concatenates the InnerText of every leaf node in document order; attributes are not part of
    /// ChildNodes and add nothing. Example: a w:p holding runs with w:t "ab" and w:t "c" gives
    /// "abc".
    /// </summary>
    public static string GetText(XmlNode node)
    {
      int count = node.ChildNodes.Count;
      if (count == 0)
        return node.InnerText;

      string text = String.Empty;
      foreach (XmlNode pChild in node.ChildNodes)
        text += GetText(pChild);

      return text;
    }

    /// <summary>
    /// For each XPath match, adds it and then recurses into it, so matches nested inside matches
    /// are also returned, in preorder.
    /// </summary>
    public static ArrayList GetXmlNodes(XmlNode node, string ChildName, XmlNamespaceManager Manager)
    {
      ArrayList Nodes = new ArrayList();

      foreach (XmlNode child in node.SelectNodes(ChildName, Manager))
      {
        Nodes.Add(child);
        Nodes.AddRange(GetXmlNodes(child, ChildName, Manager));
      }

      return Nodes;
    }

    /// <summary>
    /// Matches by qualified name and stops descending at each match. No TNodes.Add overload takes a
    /// single XmlElement, so the inherited ArrayList.Add(object) stores the raw element.
    /// </summary>
    public static TNodes GetNodes(XmlNode node, string ChildName)
    {
      TNodes Nodes = new TNodes();

      foreach (XmlNode XmlNode in node.ChildNodes)
        if (XmlNode is XmlElement)
        {
          XmlElement child = XmlNode as XmlElement;
          if (child.Name.Equals(ChildName))
            Nodes.Add(child);
          else
            Nodes.AddRange(GetNodes(child, ChildName));
        }

      return Nodes;
    }

    /// <summary>
    /// Returns the largest subtrees that contain no node named ChildName and have non-empty text.
    /// It descends only through nodes that do contain one, and a childless node with that name adds
    /// nothing. Example: in a paragraph where one run holds a w:footnote, the other runs come back
    /// whole while only the footnote-bearing run is split further.
    /// </summary>
    public static TNodes GetNodesWithout(XmlNode node, string ChildName)
    {
      TNodes Nodes = new TNodes();

      if (!IsContains(node, ChildName))
      {
        if (IsExistsNotEmptyNodes(node))
          Nodes.Add(node);

      }

      else if (node.HasChildNodes)
      {
        foreach (XmlNode XmlNode in node.ChildNodes)
          Nodes.AddRange(GetNodesWithout(XmlNode, ChildName));
      }


      return Nodes;
    }

    /// <summary>
    /// Tests the node itself and then all its descendants by qualified name.
    /// </summary>
    public static bool IsContains(XmlNode node, string ChildName)
    {
      if (node.Name.Equals(ChildName))
        return true;

      if (!node.HasChildNodes)
        return false;

      foreach (XmlNode XmlNode in node.ChildNodes)
        if (IsContains(XmlNode, ChildName))
          return true;

      return false;
    }

    /// <summary>
    /// True when any leaf below has non-empty InnerText; whitespace-only text counts as non-empty.
    /// </summary>
    public static bool IsExistsNotEmptyNodes(XmlNode node)
    {
      if (!node.HasChildNodes)
        return node.InnerText.Length > 0;

      foreach (XmlNode XmlNode in node.ChildNodes)
        if (IsExistsNotEmptyNodes(XmlNode))
          return true;

      return false;
    }
  }
}

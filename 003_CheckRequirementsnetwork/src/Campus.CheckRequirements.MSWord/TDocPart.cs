/*
 * Represents one node in a tree of document parts. Each part keeps its parent, a list of child
 * parts, an integer kind and number, and an XML node that is assigned after construction. Depth
 * and the root are found by walking the parent links upward, and children can be filtered by kind.
 */
using System;
using System.Collections;
using System.Xml;
using Campus.CheckRequirements.Common;

namespace Campus.CheckRequirements.MSWord
{
  public class TDocPart : IDocPart, IDisposable
  {
    private TWordRange range;
    private XmlNode node;
    private int kind;
    private int number;

    private IDocPart parent;
    private ArrayList children;

    public TDocPart(IDocPart parent, int kind, int number)
    {
      this.parent = parent;
      this.kind = kind;
      this.number = number;

      children = new ArrayList();
    }

    /// <summary>
    /// Counts the parent chain recursively: a part without a parent is level 1, its child is level
    /// 2, and so on.
    /// </summary>
    public int Level
    {
      get
      {
        if (parent != null)
          return parent.Level + 1;

        return 1;
      }
    }

    public XmlNode Node
    {
      get
      {
        return node;
      }

      set
      {
        node = value;
      }
    }

    #region Implementation of IDocPart
    public void AddChild(IDocPart Child)
    {
      children.Add(Child);
    }

    public int GetKind()
    {
      return kind;
    }

    public IDocPart GetRoot()
    {
      TDocPart Part = this;
      while (Part.parent != null)
        Part = Part.parent as TDocPart;

      return Part;
    }

    public IDocPart GetParent()
    {
      return parent;
    }

    public IDocPart[] GetChildren()
    {
      return children.ToArray(typeof(IDocPart)) as IDocPart[];
    }

    /// <summary>
    /// Filters only the direct children. Grandchildren of the matching kind are not included.
    /// </summary>
    public IDocPart[] GetChildren(int Kind)
    {
      ArrayList Children = new ArrayList();

      foreach (IDocPart child in children)
        if (child.GetKind() == Kind)
          Children.Add(child);

      return Children.ToArray(typeof(IDocPart)) as IDocPart[];
    }

    public int GetNumber()
    {
      return number;
    }
    #endregion Implementation of IDocPart

    public void Dispose()
    {
    }
  }
}

using System;
using System.Xml;

namespace Campus.CheckRequirements.Common
{
    /// <summary>
    /// Структурная часть проверяемого документа (раздел по заголовку Heading1..n) с узлом WordML
    /// </summary>
    public interface IDocPart : IDisposable
    {
        int Level { get; }
        XmlNode Node { get; set; }
        void AddChild(IDocPart Child);
        int GetKind();
        int GetNumber();
        IDocPart GetRoot();
        IDocPart GetParent();
        IDocPart[] GetChildren();
        IDocPart[] GetChildren(int Kind);
    }
}

using System.Xml;

namespace Campus.CheckRequirements.MSWord
{
    /// <summary>
    /// Свойства стиля абзаца документа WordML 2003 (w:styles): значение из стиля, иначе из его базового стиля (w:basedOn);
    /// абзац без стиля берет стиль абзацев по умолчанию (w:default="on"). Возвращает узел атрибута или null.
    /// </summary>
    public static class StyleHelper
    {
        public static XmlNode Font(XmlNode root, string styleId, XmlNamespaceManager ns)
        {
            return Find(root, styleId, "w:rPr/w:rFonts/@w:h-ansi", ns);
        }

        /// <summary>Размер шрифта в полупунктах</summary>
        public static XmlNode FontSize(XmlNode root, string styleId, XmlNamespaceManager ns)
        {
            return Find(root, styleId, "w:rPr/w:sz/@w:val", ns);
        }

        /// <summary>Межстрочный интервал (240 - одинарный)</summary>
        public static XmlNode LineSpacing(XmlNode root, string styleId, XmlNamespaceManager ns)
        {
            return Find(root, styleId, "w:pPr/w:spacing/@w:line", ns);
        }

        /// <summary>Отступ первой строки в твипах</summary>
        public static XmlNode ParagraphIndent(XmlNode root, string styleId, XmlNamespaceManager ns)
        {
            return Find(root, styleId, "w:pPr/w:ind/@w:first-line", ns);
        }

        private static XmlNode Find(XmlNode root, string styleId, string path, XmlNamespaceManager ns)
        {
            XmlNode style = styleId != null ? Style(root, styleId, ns) : root.SelectSingleNode("//w:styles/w:style[@w:type='paragraph' and @w:default='on']", ns);
            while (style != null)
            {
                XmlNode value = style.SelectSingleNode(path, ns);
                if (value != null)
                    return value;
                XmlNode basedOn = style.SelectSingleNode("w:basedOn/@w:val", ns);
                style = basedOn != null ? Style(root, basedOn.Value, ns) : null;
            }
            return null;
        }

        private static XmlNode Style(XmlNode root, string styleId, XmlNamespaceManager ns)
        {
            return root.SelectSingleNode("//w:styles/w:style[@w:styleId='" + styleId + "']", ns);
        }
    }
}

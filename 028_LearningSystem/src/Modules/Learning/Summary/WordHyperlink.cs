using Aspose.Words;
using Aspose.Words.Fields;

namespace Campus.Learning.Summary
{
    /// <summary>
    /// Гиперссылки в документе Word.
    /// </summary>
    public static class WordHyperlink
    {
        /// <summary>
        /// Есть ли в документе хотя бы одна гиперссылка (поле HYPERLINK).
        /// </summary>
        public static bool HyperlinksExist(Document doc)
        {
            foreach (FieldStart start in doc.GetChildNodes(NodeType.FieldStart, true))
            {
                if (start.FieldType == FieldType.FieldHyperlink)
                    return true;
            }
            return false;
        }
    }
}

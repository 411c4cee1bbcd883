using System.Web;
using System.Runtime.CompilerServices;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Ресурс для отдачи через браузер
    /// </summary>
    public class TWebResource
    {
        /// <summary>
        /// Содержимое веб-ресурса
        /// </summary>
        public byte[] Content { get; set; }

        /// <summary>
        /// Предлагаемое имя файла для отдачи клиенту
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// В случае если файл нужно отдавать на рендеринг в браузере (то есть кладётся в левую часть страницы),
        /// то здесь хранится полный путь к файлу для записи на диск
        /// </summary>
        public string DoSaveFile { get; set; }

        /// <summary>
        /// This is set independently of Content and FileName. Nothing here checks that they agree
        /// or that any of them is set.
        /// </summary>
        public string ContentType { get; set; }
    }
}

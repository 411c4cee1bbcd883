namespace Campus.Learning.Scorm.Common
{
    /// <summary>
    /// Способ обработки вспомогательного файла при генерации SCORM-пакета
    /// (колонка ProcessType таблицы Accessory в Accessories\dsAccessories.xml)
    /// </summary>
    public enum EProcessType : int
    {
        /// <summary>
        /// Копирование файла (или папки) в пакет под именем ResultFileName
        /// </summary>
        copy = 0,
        /// <summary>
        /// XSLT-преобразование данных продукта в один файл ResultFileName
        /// </summary>
        xsltSimple = 1,
        /// <summary>
        /// XSLT-преобразование данных продукта в набор файлов /Files/File (FileName, Content);
        /// ResultFileName - шаблон имени файла ({0} - FileName)
        /// </summary>
        xsltToManyFiles = 2
    }
}

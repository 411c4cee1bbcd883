namespace Campus.Learning.Summary
{
    /// <summary>
    /// Вид учебного материала, выбранного для реферата-рецензии (ReferatLinkInfo.LinkType, слот 2 сессии).
    /// </summary>
    public enum ELinkType
    {
        /// <summary>
        /// Рабочий учебник (вид продукта 1; файл из распакованного продукта).
        /// </summary>
        workBook,

        /// <summary>
        /// Ресурс базы знаний (dbCatalog.dbo.Resource_TKDB).
        /// </summary>
        tkdb,

        /// <summary>
        /// Ресурс реферата-рецензии (dbCatalog.dbo.Resource).
        /// </summary>
        refRec,

        /// <summary>
        /// Статья для реферата-рецензии (вид продукта 212; файл из распакованного продукта).
        /// </summary>
        refRecArticle
    }
}

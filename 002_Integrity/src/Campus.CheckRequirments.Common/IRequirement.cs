namespace Campus.CheckRequirements.Common
{
    /// <summary>
    /// Проверка требования шаблона (вид параметра, значение из шаблона) на части документа
    /// </summary>
    public interface IRequirement
    {
        TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue);
        TRequirementResult Validate(IDocPart DocPart, int Kind, int Parameter, string ParameterValue);
    }

    /// <summary>
    /// Виды частей документа (lst_DocpartKind): документ и списки источников (таблицы)
    /// </summary>
    public enum RequirementDocPartKind
    {
        Document = 1,
        Table = 17, Table2, Table3, Table4, Table5, Table6, Table7, Table8, Table9, Table10, Table11,
        Table12, Table13, Table14, Table15
    }

    /// <summary>
    /// Особые виды параметров требований (FullService.FillSpecialInfo)
    /// </summary>
    public enum RequirementParameterKindID
    {
        TemplateVersion = -1,
        DocumentTPKind = -2,
        DocumentFormat = -3,
        DocumentStructureSimetry = -4,
        HiperLinks = -5,
        DocPartStyle = -6,
        HeadsHarmony = -7
    }
}

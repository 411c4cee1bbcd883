namespace Campus.CheckRequirements.Common
{
    /// <summary>
    /// Значение параметра требования, разобранное по типу данных (lst_DataType)
    /// </summary>
    public interface IParameter
    {
        DataTypeKind GetDataTypeKind();
    }

    public enum DataTypeKind
    {
        String = -1,
        Integer = 1,
        Decimal,
        Font,
        MinMax
    }
}

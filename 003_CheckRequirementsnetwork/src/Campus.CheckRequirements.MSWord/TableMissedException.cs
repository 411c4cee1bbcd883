using System;

namespace Campus.CheckRequirements.MSWord
{
  /// <summary>
  /// Создано исключение, так как не была найдена таблица с данными основных параметров документа.
  /// </summary>
  public class TableMissedException : Exception
  {
    /// <summary>
    /// Thrown by InitMainWorkInfo when a main-info part has no w:tbl.
    /// </summary>
    public TableMissedException(string message)
      : base(message)
    { }
  }
}

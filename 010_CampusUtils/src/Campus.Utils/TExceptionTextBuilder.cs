using System;
using System.Text;
using System.Data;

namespace Campus.BaseEngine.Utils
{
  /// <summary>
  /// Класс для форматирования текстов ошибок.
  /// </summary>
  public class TExceptionTextBuilder
  {
    /// <summary>
    /// Private constructor: the class only has static helpers.
    /// </summary>
    private TExceptionTextBuilder()
    {
    }

    /// <summary>
    /// Возвращает сообщения исключения и всех вложенных исключений, по одному в строке.
    /// </summary>
    /// <param name="ex">Исключение.</param>
    public static string GetExceptionTextW(Exception ex)
    {
      if (ex == null)
        throw new Exception("Не передан объект исключения.");
      
      StringBuilder SB = new StringBuilder();

      // Walks the InnerException chain to its end, outer message first.
      for (; ex != null; ex = ex.InnerException)
        SB.AppendLine(ex.Message);

      return SB.ToString();
    }
    /// <summary>
    /// Возвращает сообщения исключения и всех вложенных исключений, разделенные тегом &lt;br/&gt;.
    /// </summary>
    /// <param name="ex">Исключение.</param>
    public static string GetExceptionText(Exception ex)
    {
      if (ex == null)
        throw new Exception("Не передан объект исключения.");

      StringBuilder SB = new StringBuilder();

      for (; ex != null; ex = ex.InnerException)
      {
        // The separator goes before every message except the first, so the text never starts or
        // ends with it. For example, two messages give "A<br/>B".
        if (SB.Length != 0)
          SB.Append("<br/>");

        SB.Append(ex.Message);
      }

      return SB.ToString();
    }

    /// <summary>
    /// Возвращает сообщения об ошибках для данных.
    /// </summary>
    /// <param name="dsData">Набор данных.</param>
    public static string GetDataSetErrors(DataSet dsData)
    {
      ParamMissedException.CheckParam(dsData, "dsData");

      StringBuilder SB = new StringBuilder();

      // обход таблиц.
      foreach (DataTable dt in dsData.Tables)
      {
        // The header counts error rows through GetErrors, and those rows are then listed one per
        // tab-indented line. Tables without errors add nothing.
        if (dt.HasErrors)
          SB.AppendLine(string.Format("Ошибки при загрузке таблицы '{0}', количество: {1}.",
          dt.TableName, dt.GetErrors().Length));

        // обход строк
        foreach (DataRow Row in dt.GetErrors())
        {
          SB.AppendLine("\t" + Row.RowError);
        }
      }

      return SB.ToString();
    }
  }
}

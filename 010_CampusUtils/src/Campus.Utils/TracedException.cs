using System;
using System.Diagnostics;

namespace Campus.BaseEngine.Utils
{
  /// <summary>
  /// Класс ошибок с поддержкой трассирования
  /// </summary>
  [Serializable()]
  public class TracedException:ApplicationException
  {
    /// <param name="Message">Сообщение об ошибке, может быть отформативано.</param>
    /// <param name="arg1">Аргумент для форматирования.</param>
    public TracedException (string Message, object arg1):
      base(string.Format(Message, arg1))
    {
      // The message is formatted once for the base and again for tracing. Too few arguments for
      // its placeholders throws FormatException from the constructor. A call with a single
      // Exception argument binds to the (string, Exception) overload and is not formatted.
      WriteTraceInfo(string.Format(Message, arg1));
    }
    /// <param name="Message">Сообщение об ошибке, может быть отформативано.</param>
    /// <param name="arg1">Аргумент для форматирования.</param>
    /// <param name="ex">Обработанная ошибка.</param>
    public TracedException(string Message, object arg1, Exception ex) : 
      base(string.Format(Message, arg1), ex)
    {
      WriteTraceInfo(string.Format(Message, arg1), ex);
    }
    /// <param name="Message">Сообщение об ошибке, может быть отформативано.</param>
    public TracedException(string Message, object arg1, object arg2):
      base(string.Format(Message, arg1, arg2))
    {
      WriteTraceInfo(string.Format(Message, arg1, arg2));
    }

    /// <param name="Message">Сообщение об ошибке, может быть отформативано.</param>
    /// <param name="arg1">Аргумент для форматирования.</param>
    /// <param name="ex">Обработанная ошибка.</param>
    public TracedException(string Message, object arg1, object arg2, Exception ex) :
      base(string.Format(Message, arg1, arg2), ex)
    {
      WriteTraceInfo(string.Format(Message, arg1, arg2), ex);
    }
    /// <param name="Message">Сообщение об ошибке, может быть отформативано.</param>
    /// <param name="ex">Обработанная ошибка.</param>
    public TracedException(string Message, Exception ex) : 
      base(Message, ex)
    {
      WriteTraceInfo(Message, ex);
    }
    /// <param name="Message">Сообщение об ошибке, может быть отформативано.</param>
    public TracedException(string Message) : 
      base(Message)
    {
      WriteTraceInfo(Message);
    }
    private void WriteTraceInfo(string Message)
    {
      WriteTraceInfo(Message, null);
    }
    private void WriteTraceInfo (string Message, Exception ex)
    {
      // Frame numbers count from this method as 0, and the class and method reported are taken
      // from frame 2.
      StackTrace ST = new StackTrace();

      // A nested TracedException has already traced itself, so only other exception types get
      // their full text appended.
      if ((ex != null) && !(ex is TracedException))
        Message += ":" + ex.ToString();

      string TraceMessage = string.Format("Исключение \n "+
        "Метод: {0}.{1}; строка: {2}; сообщение: {3}",
        ST.GetFrame(2).GetMethod().ReflectedType.Name, 
        ST.GetFrame(2).GetMethod().Name, 
        ST.GetFrame(2).GetFileLineNumber(), Message);

      // Tracing happens at construction, even if the exception is later caught and never shown.
      Trace.TraceError(TraceMessage);

    }
  }
}

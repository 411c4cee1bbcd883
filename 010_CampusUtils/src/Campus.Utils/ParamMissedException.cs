/*
 * Throws an exception when a method argument is null or an empty string, with a message formatted
 * from the method name and the argument name.
 */
namespace Campus.BaseEngine.Utils
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Класс ошибки, информирующей о незаданном параметре метода.
    /// </summary>
    public class ParamMissedException : System.Exception
    {
      public static void CheckParam(object Param, string MethodName,
        string ParamName)
      {
        if (Param == null)
          throw new ParamMissedException(MethodName, ParamName);
      }

      /// <summary>
      /// Takes the method name from the stack: frame 0 is this method, so frame 1 is whichever
      /// method called CheckParam.
      /// </summary>
      public static void CheckParam(object Param, string ParamName)
      {
        if (Param == null)
        {
          StackTrace st = new StackTrace();
          throw new ParamMissedException(st.GetFrame(1).GetMethod().Name, ParamName);
        }
      }

      /// <summary>
      /// Only a zero-length string fails; the method name is found from the stack in the same way.
      /// </summary>
      public static void CheckNotEmptyString(string Param, string ParamName)
      {
        if (Param.Length == 0)
        {
          StackTrace st = new StackTrace();
          throw new ParamMissedException(st.GetFrame(1).GetMethod().Name, ParamName);
        }
      }

      public ParamMissedException(string MethodName, string ParamName) :
        base(string.Format(rsErrorMessages.ParamMissedExceptionText, 
        MethodName, ParamName))
       {
      }
    }
}

/*
 * Wraps late-bound reflection calls on objects such as a COM automation server so that a hung
 * property read or method call cannot block the caller forever. GetProperty and the array form of
 * InvokeMethod run the call on a thread-pool thread, wait up to five minutes on an event, then
 * rethrow any captured exception or return the result. SetProperty and the one- and two-argument
 * InvokeMethod forms call directly with no timeout.
 */
using System;
using System.Windows.Forms;
using System.Threading;
namespace Campus.BaseEngine.Utils
{
  /// <summary>
  /// Класс оболочка для методов рефлекшена. Отрабатывает методы рефлекшена,
  /// которые могут заблокировать вызывающий код.
  /// </summary>
  public class TReflectorHelper
  {
    /// <summary>
    /// Возвращает значение запрашиваемого свойства
    /// </summary>
    public static object GetProperty(object Obj, string PropertyName)
    {
      // Both values are set by the worker and read only after syncObj is signalled.
      object ProperyResult = null;
      Exception ProperyException = null;
      AutoResetEvent syncObj = new AutoResetEvent(false);
      // The delegate runs asynchronously via BeginInvoke; the wait below uses TimeSpan(0, 0, 0,
      // 300), which is 300 seconds or five minutes, and on timeout the worker is left running
      // while a TracedException is thrown.
      MethodInvoker Call = new MethodInvoker(
        delegate()
        {
          try
          {
            ProperyException = null;
            ProperyResult = Obj.GetType().InvokeMember(
            PropertyName, System.Reflection.BindingFlags.GetProperty, null,
            Obj, null);
          }
          catch (Exception ex)
          {
            ProperyException = ex;
          }
          // Signalled on both success and failure, so a fast failure ends the wait at once.
          syncObj.Set();
        }
        );

      // запуск
      Call.BeginInvoke(null,null);

      // ждем обия не более 5 минут.
      if (syncObj.WaitOne(new TimeSpan(0, 0, 0, 300), true))
      {
        // An exception raised by the reflected call is rethrown here on the calling thread.
        if (ProperyException != null)
          throw ProperyException;

        return ProperyResult;
      }
      else
        throw new TracedException("Приложение Word не отвечает на запросы, " +
          "попробуйте заново конвертировать продукт.");
    }

    /// <summary>
    /// Устанавливает значение запрашиваемого свойства
    /// </summary>
    public static object SetProperty(object Obj, string PropertyName, object Value)
    {
      // Runs synchronously with no timeout, unlike GetProperty.
      return Obj.GetType().InvokeMember(
         PropertyName, System.Reflection.BindingFlags.SetProperty, null,
         Obj, new object[] { Value });
    }

    /// <summary>
    /// Вызывает метод
    /// </summary>
    public static object InvokeMethod(object Obj, string MethodName, object[] args)
    {
      // Same timed pattern as GetProperty; args may be null for a method without parameters.
      object MethodResult = null;
      Exception MethodException = null;
      AutoResetEvent syncObj = new AutoResetEvent(false);
      MethodInvoker Call = new MethodInvoker(
        delegate()
        {
          try
          {
            MethodException = null;
            MethodResult = Obj.GetType().InvokeMember(
             MethodName, System.Reflection.BindingFlags.InvokeMethod, null,
             Obj, args);
          }
          catch (Exception ex)
          {
            MethodException = ex;
          }
          syncObj.Set();
        }
        );

      // запуск
      Call.BeginInvoke(null, null);

      // ждем обия не более 5 минут.
      if (syncObj.WaitOne(new TimeSpan(0, 0, 0, 300), true))
      {
        if (MethodException != null)
          throw MethodException;

        return MethodResult;
      }
      else
        throw new TracedException("Приложение Word не отвечает на запросы, " +
          "попробуйте заново конвертировать продукт.");
    }

    /// <summary>
    /// Вызывает метода с 1-м параметром
    /// </summary>
    public static object InvokeMethod(object Obj, string MethodName, object arg1)
    {
      return Obj.GetType().InvokeMember(
           MethodName, System.Reflection.BindingFlags.InvokeMethod, null,
           Obj, new object[] { arg1 });
    }

    /// <summary>
    /// Вызывает метод с 2-мя параметрами
    /// </summary>
    public static object InvokeMethod(object Obj, string MethodName, object arg1, object arg2)
    {
      return Obj.GetType().InvokeMember(
           MethodName, System.Reflection.BindingFlags.InvokeMethod, null,
           Obj, new object[] { arg1, arg2 });
    }
  }
}

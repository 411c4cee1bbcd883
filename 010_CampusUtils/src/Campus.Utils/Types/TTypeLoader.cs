namespace Campus.BaseEngine.Utils
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Класс реализует работу с типами.
    /// </summary>
    public class TTypeLoader
    {
      /// <summary>
      /// Возвращает тип по его описанию.
      /// </summary>
      /// <param name="TypeDescriptor">Описание типа в формате "Класс Сборка".</param>
      public static Type LoadType(string TypeDescriptor)
      {
        try
        {
          // Splits at the first space. For example, "A.B.TFoo MyAsm" gives class "A.B.TFoo" and
          // assembly "MyAsm". With no space, IndexOf returns -1, Substring throws, and the catch
          // wraps it.
          string ClassName = TypeDescriptor.Substring(0, TypeDescriptor.IndexOf(' '));
          string AssemblyName =
            TypeDescriptor.Substring(TypeDescriptor.IndexOf(' ') + 1,
            TypeDescriptor.Length - TypeDescriptor.IndexOf(' ') - 1);

          return LoadType(ClassName, AssemblyName);
        }
        catch (Exception ex)
        {
          throw new TracedException(rsErrorMessages.TypeLoadError,
            TypeDescriptor, ex);
        }
      }

      /// <summary>
      /// Возвращает тип по его имени класса и имени сборки, в которой он описывается.
      /// </summary>
      /// <param name="ClassName">Имя класса.</param>
      /// <param name="AssemblyName">Имя сборки.</param>
      public static Type LoadType(string ClassName, string AssemblyName)
      {
        try
        {
          Assembly asm = null;
          try
          {
            // The partial-name fallback runs only when Load throws.
            asm = AppDomain.CurrentDomain.Load(AssemblyName);
          }
          catch (Exception)
          {
            asm = Assembly.LoadWithPartialName(AssemblyName);  
          }

          if (asm == null)
            throw new TracedException("сборка '{0}' не найдена", AssemblyName);

          // throwOnError true makes a missing class throw instead of returning null. Both failures
          // are wrapped with the class and assembly names in the message.
          Type SType = asm.GetType(ClassName, true);

          return SType;

        }
        catch (Exception ex)
        {
          throw new TracedException(rsErrorMessages.TypeLoadError,
            ClassName + " " + AssemblyName, ex);
        }
      }
    }
}

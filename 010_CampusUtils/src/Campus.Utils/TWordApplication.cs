/*
 * Drives Word through late-bound COM calls made via TReflectorHelper, creating the
 * Word.Application object on first use unless one is passed in. OpenDocument opens through the
 * Documents wrapper and, on a COMException, quits and drops the application so the next attempt
 * starts a new one. TDocuments wraps the documents collection and releases it when finalized.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Campus.BaseEngine.Utils
{
    public class TWordApplication 
    {
      private object _Application;
      /// <summary>
      /// Lazily created from the Word.Application ProgID; any member going through this property,
      /// Quit included, starts a new instance while _Application is null.
      /// </summary>
      private object Application
      {
        get
        {
          if (_Application == null)
          {
            Type objClassType = Type.GetTypeFromProgID("Word.Application");
            _Application = Activator.CreateInstance(objClassType);
            if (_Application == null)
              throw new Exception("Не удалось создать приложение ворд.");
          }

          return _Application;
        }
      }

      /// <summary>
      /// Type.Missing leaves a COM argument at its default.
      /// </summary>
      object empty = Type.Missing;
      object True = true;
      object False = false;

      public TWordApplication()
      {
      }

      public TWordApplication(object Application)
      {
        if (Application == null)
          throw new Exception("Не передан объект приложения.");

        _Application = Application;
      }

      /// <summary>
      /// Закрывает приложение и объекты, связанные с ним
      /// </summary>
      public void Quit()
      {
        // False as the first Quit argument tells Word not to save changes; the other two stay at
        // their defaults.
        TReflectorHelper.InvokeMethod(Application, "Quit",
          new object[] { False, empty, empty });

        if (Marshal.IsComObject(_Application))
        {
          Marshal.ReleaseComObject(_Application);
          _Application = null;
        }

        // Then every running process named WinWord is killed, not only the one this object
        // started; failures to kill are ignored.
        Process[] processes = Process.GetProcessesByName("WinWord");
        foreach (Process process in processes)
        {
          try
          {
            process.Kill();
          }
          catch
          {
          }
        }
      }

      /// <summary>
      /// Errors at every step are swallowed so the finalizer never throws.
      /// </summary>
      ~TWordApplication()
      {
        try
        {
          if (_Application != null)
          {
            try
            {
              Quit();
            }
            catch(Exception ex)
            {
              ex.ToString();
            }
            Marshal.ReleaseComObject(_Application);
          }
        }
        catch{}
      }

      /// <summary>
      /// Открывает документ
      /// </summary>
      public TWordDoсument OpenDocument(string FileName)
      {
        int MaxTryCount = 5;
        int CurrTryCount = 0;

        if (Documents == null)
          throw new Exception("Не удалось получить объект коллекции документов.");

        TWordDoсument wDoc;
        
        while(true)
        {
          try
          {
            // Only COMException is retried; any other exception leaves the method at once.
            wDoc = new TWordDoсument(
              TReflectorHelper.InvokeMethod(Documents.Documents, "Open",
            new object[] { FileName }));
            break;
          }
          catch(COMException ex)
          {
            // CurrTryCount is compared before it is incremented, so failures seen at counts 0 to 4
            // retry and the sixth failure, at count 5, throws: up to six Open calls in all.
            if (CurrTryCount++ >= MaxTryCount)
              throw new TracedException(
                "Ошибка при работе с вордом, попробуйте повторить попытку.", ex);

            try
            {
              Quit();
            }
            finally
            {
              // Cleared even if Quit throws, so the next loop pass creates a fresh application
              // through the Application property.
              _Application = null;
            }
            continue;
          }
        }

        return wDoc;
      }

      /// <summary>
      /// The getter goes through the five-minute timed GetProperty; the setter calls InvokeMember
      /// directly with no timeout.
      /// </summary>
      public bool Visible
      {
        get
        {
          // при конвертировании сервер может отдавать ворду большие задания и из-за блокировки
          // не ответит на вызов, чтобы исключить такой случай
          // используем проверку
          return (bool)TReflectorHelper.GetProperty(Application, "Visible");
        }
        set
        {
          Application.GetType().InvokeMember("Visible",
                System.Reflection.BindingFlags.SetProperty,
                null, Application, new object[] { value });
        }
      }

      /// <summary>
      /// Коллекция документов
      /// </summary>
      public TDocuments Documents
      {
        // Each access asks Word for the collection again and wraps it in a new TDocuments.
        get
        {
          return new TDocuments(
            TReflectorHelper.GetProperty(Application, "Documents"));
        }
      }

      /// <summary>
      /// Passes the three arguments to Word's Quit only; no COM release or process cleanup follows.
      /// </summary>
      public void Quit(ref object arg1, ref object arg2, ref object arg3)
      {
        TReflectorHelper.InvokeMethod(Application, "Quit", new object[]{arg1, arg2, arg3});
      }


      /// <summary>
      /// Проверяет текущую нить в объекте word и пробует подключиться к потоку синхронно, 
      /// если неудачно освобождает объект word и создает новый, если удачно, то все нормально.
      /// </summary>
      public void CheckCurrentThread()
      {
        // Touching Documents forces a timed call into Word; if that fails for any reason the
        // application is quit where possible and dropped, so the next use creates a new one.
        try
        {
          Documents.ToString();
        }
        catch(Exception)
        {
          try
          {
            Quit();
          }
          catch { }
          _Application = null;
        }
      }

    }

    public class TDocuments
    {
      public object Documents;


      public TDocuments (object Documents)
      {
        this.Documents = Documents;
      }

      public TWordDoсument this[int index]
      {
        get
        {
          return new TWordDoсument(
          TReflectorHelper.InvokeMethod(Documents, "item", new object[] {index}));
        }
      }

      public TWordDoсument Add(ref object arg1, ref object arg2, ref object arg3, ref object arg4)
      {
        return new TWordDoсument(TReflectorHelper.InvokeMethod(
        Documents, "Add", new object[] {arg1, arg2, arg3, arg4}));
      }

      public TWordDoсument Add()
      {
        return new TWordDoсument(TReflectorHelper.InvokeMethod(Documents, "Add", null));
      }

      public void Close()
      {
        TReflectorHelper.InvokeMethod(
        Documents, "Close", new object[] { false });
      }

      ~TDocuments()
      {
        try
        {
          if (Documents != null)
          {
            Marshal.ReleaseComObject(Documents);           
          }
        }
        catch {}
      }
    }
}

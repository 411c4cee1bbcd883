// Заменитель звукового устройства (см. winmm.c): доставка сообщений WinMM (MM_WIM_DATA) окну NAudio.
// libwinmm.so вызывает Post из своего потока; Mono's XplatUI.PostMessage ставит сообщение в очередь окна,
// и WndProc окна NAudio получает его в потоке интерфейса, как от WinMM в Windows.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace WinMM.Stub
{
    public static class WindowMessages
    {
        static readonly Type xplatUI = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
        static readonly Type msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
        static readonly MethodInfo postMessage = xplatUI.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
            null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);

        public static void Post(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam)
        {
            postMessage.Invoke(null, new object[] { hwnd, Enum.ToObject(msg, message), wParam, lParam });
        }
    }
}

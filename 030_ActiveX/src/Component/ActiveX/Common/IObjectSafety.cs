using System;
using System.Runtime.InteropServices;
/// <summary>
/// Для того, чтобы наш компонент мог запускаться с любого ресурса,
/// реализуем интерфейс IObjectSafety. 
/// </summary>
namespace Campus.Learning.VoiceRecognition.Component
{
    /// <summary>
    /// Declares the standard COM IObjectSafety. The Guid and the method order must match the COM
    /// definition exactly.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    interface IObjectSafety
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing.
        /// </summary>
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, out int pdwSupportedOptions, out int pdwEnabledOptions);
        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    }
}

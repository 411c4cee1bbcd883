/*
 * COM interop declarations of IPersist, IPersistStream and IPersistStreamInit under their standard
 * IIDs. They let managed code query these interfaces on COM objects and load or save object state
 * through streams. Method order in each interface must match the COM vtable.
 */
using System;
using System.Runtime.InteropServices;

namespace Campus.Catalog.Converter.Scorm
{
  [ComImport]
  [Guid("0000010c-0000-0000-C000-000000000046")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IPersist
  {
    void GetClassID(out Guid pClassID);
  }

  [ComImport]
  [Guid("00000109-0000-0000-C000-000000000046")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IPersistStream : IPersist
  {
    /// <summary>
    /// COM interop does not carry inherited methods into the vtable, so GetClassID is declared
    /// again with new, in its original slot.
    /// </summary>
    new void GetClassID(out Guid pClassID);

    /// <summary>
    /// PreserveSig returns the HRESULT instead of throwing: 0 means dirty and 1 means clean.
    /// </summary>
    [PreserveSig]
    int IsDirty();

    void Load(
      [In] System.Runtime.InteropServices.ComTypes.IStream pStm);
    
    void Save(
      [In] System.Runtime.InteropServices.ComTypes.IStream pStm,
      [In, MarshalAs(UnmanagedType.Bool)] bool fClearDirty);
    
    void GetSizeMax(out long pcbSize);
  }

  [ComImport]
  [Guid("7FD52380-4E07-101B-AE2D-08002B2EC713")]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IPersistStreamInit
  {
    void GetClassID(out Guid classId);
    
    [PreserveSig]
    uint IsDirty();

    void Load(System.Runtime.InteropServices.UCOMIStream stm);

    void Save(System.Runtime.InteropServices.UCOMIStream stm, bool clearDirty);

    ulong GetSizeMax();

    void InitNew();
  }
}

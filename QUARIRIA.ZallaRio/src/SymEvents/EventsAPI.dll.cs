/*
 * Gives managed code typed access to native COM interfaces for raising device alarms, tearing down
 * a transaction provider, reading that provider's class name, and building and querying a
 * collection of alarm types. Each interface derives from IUnknown, so each call goes through the
 * native vtable slot that matches its declared position, and reordering members would call the
 * wrong native method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SymEvents {
    [ComImport]
    [Guid("9FE8F359-D61E-4464-B805-7B4255BD3EBC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceAlarmProvider
    {
        /// <summary>
        /// The alarm information crosses to the native side as a COM interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RaiseDeviceAlarm([MarshalAs(UnmanagedType.Interface), In] IAlarmsInfo alarmsInfo);
    }

    /// <summary>
    /// Neither method returns a value, so a native failure reaches the caller only as an exception
    /// thrown for a failing HRESULT.
    /// </summary>
    [ComImport]
    [Guid("AFD515C8-3727-4131-B195-758AD0584CC6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceTxnProviderDestroy
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void BeginDestroy();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void WaitForDestroy();
    }

    [ComImport]
    [Guid("75C7EDA3-6A1C-482C-8139-474077BBE1D3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDeviceTxnProviderDetails
    {
        /// <summary>
        /// The interop marshaler converts the BSTR that the native getter returns into a managed
        /// string and frees the BSTR.
        /// </summary>
        [DispId(0x60020000)]
        string TxnProviderClass { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    /// <summary>
    /// Matched to the native interface by its GUID, so its shape must stay identical to the native
    /// definition.
    /// </summary>
    [ComImport]
    [Guid("70995356-4BD0-41FD-801A-3017025B9386")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImplementedAlarmTypesCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In] AlarmTypeEnum pVal);

        [DispId(0x60020001)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// If the native side returns a null interface pointer, the caller receives null, so the
        /// result needs a null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IImplementedAlarmTypeInfo FindAlarmTypeInfo([In] AlarmTypeEnum paramAlarmType);

        /// <summary>
        /// Whether indexing starts at zero or one is decided by the native implementation.
        /// </summary>
        [DispId(0)]
        IImplementedAlarmTypeInfo this[int index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}

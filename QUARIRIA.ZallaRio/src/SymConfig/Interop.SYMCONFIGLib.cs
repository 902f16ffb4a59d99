/*
 * Gives managed code a configuration mode enumeration and two COM interfaces, one to activate and
 * deactivate a configuration page and one exposing the read-only UseNVRRecording flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace SymConfig
{
    /// <summary>
    /// Values run from 0 in declaration order, so UnknownConfig is 0 and View is 4.
    /// </summary>
    public enum ConfigModeEnum
    {
        UnknownConfig,
        Add,
        Delete,
        Modify,
        View
    }

    [Guid("72059208-B436-49E6-8F0D-BDD91528661F")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IActivateConfigPage
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Activate();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Deactivate();
    }

    [Guid("35BB0C06-DF5E-4148-B2C5-B04FD873E32B")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAdvancedRecordingControl
    {
        /// <summary>
        /// The bool crosses as a VARIANT_BOOL.
        /// </summary>
        [DispId(1610678272)]
        bool UseNVRRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

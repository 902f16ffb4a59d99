using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace SymConfig
{
    /// <summary>
    /// Enum members map to their type-library values in order, starting at 0 for UnknownConfig.
    /// </summary>
    [TypeIdentifier("B77EAAE5-B7F4-4F56-BB85-F02A3A502995", "SymConfig.ConfigModeEnum")]
    public enum ConfigModeEnum
    {
        UnknownConfig,
        Add,
        Delete,
        Modify,
        View
    }

    /// <summary>
    /// Lets the host tell a configuration page when it is shown and when it is hidden.
    /// </summary>
    [Guid("72059208-B436-49E6-8F0D-BDD91528661F")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IActivateConfigPage
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Activate();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Deactivate();
    }

    /// <summary>
    /// Exposes only the read-only recording flag.
    /// </summary>
    [Guid("35BB0C06-DF5E-4148-B2C5-B04FD873E32B")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAdvancedRecordingControl
    {
        [DispId(1610678272)]
        bool UseNVRRecording
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}

/*
 * Binds managed code to a camera component's COM interfaces: clip search and listing, video export
 * over a time span, pan, tilt, zoom and focus movement, preset details, recording start and stop,
 * stream URLs, video tagging and video channel listing. Types chain together, as
 * IClipSearch.Search returns an IClipCollection that yields IClip items, and
 * IVideoChannelDetailsProvider returns an IVideoChannelDetailsCollection of IVideoChannelDetails.
 * Casting a COM object to one of these interfaces runs QueryInterface for its Guid and throws
 * InvalidCastException if the object lacks it. All are IUnknown-based, so calls go by vtable slot
 * in declaration order, and reordering, inserting or removing members breaks them. Strings cross
 * as BSTRs, DateTime as OLE Automation dates and the enums as their integer values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace SymCamera
{
    /// <summary>
    /// Clips come out by index through get_Clip and go in through AddClip; CreateClip builds an
    /// IClip from a time span, a URL and a connection settings object from the SymConfig namespace.
    /// </summary>
    [Guid("F6310E5B-75CA-4B02-B2FD-D71A3E583BCA")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClipCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IClip CreateClip([In] DateTime clipStartDateTime, [In] DateTime clipEndDateTime, [MarshalAs(UnmanagedType.BStr)][In] string clipUrl, [MarshalAs(UnmanagedType.Interface)][In] SymConfig.IIPConnectionSettings clipConnection);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddClip([In][MarshalAs(UnmanagedType.Interface)] IClip pVal);

        /// <summary>
        /// The DispId plays no part in these vtable calls, so what counts is position: the
        /// ClipCount getter is the third slot, after CreateClip and AddClip.
        /// </summary>
        [DispId(1610678274)]
        int ClipCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// A plain method standing in for an indexed getter and taking the fourth slot; read
        /// ClipCount first to bound the index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IClip get_Clip([In] int index);
    }

    [Guid("57FDD2A3-138F-4CCA-8D5D-89E3B2E102E4")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClipSearch
    {
        /// <summary>
        /// Both times are sent as OLE Automation dates, and requestAllFileUrls crosses as a
        /// VARIANT_BOOL, the default for bool in COM interop.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IClipCollection Search([In] DateTime searchStartDateTime, [In] DateTime searchEndDateTime, [In] bool requestAllFileUrls);
    }

    /// <summary>
    /// Has six slots in this order: ExportVideo, CancelExport, and then the getters for
    /// ExportMessage, ExportProgress, ExportSuccessful and ExportCompleted, through which the
    /// export's state is read back.
    /// </summary>
    [Guid("9C1D7ED5-B235-4E22-8C15-04B67AE0135F")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExportVideo
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ExportVideo([In] DateTime StartDateTime, [In] DateTime EndDateTime, [MarshalAs(UnmanagedType.BStr)][In] string paramMedia);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void CancelExport();

        [DispId(1610678274)]
        string ExportMessage
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610678275)]
        int ExportProgress
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(1610678276)]
        bool ExportSuccessful
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(1610678277)]
        bool ExportCompleted
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    /// <summary>
    /// Moves one axis per call, each with a speed ratio as a double; IPTZVariable.PanTilt drives
    /// both axes in one call.
    /// </summary>
    [Guid("601D7C81-767B-4139-A63C-FE4DB54E0570")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPTZController
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Pan([In] double speedRatio, [In] PanDirectionEnum direction);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void Tilt([In] double speedRatio, [In] TiltDirectionEnum direction);
    }

    [Guid("32075759-CEC2-4C62-A8A8-1A1A4B3EAF48")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPTZFocusController
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Focus([In] double speedRatio, [In] FocusDirectionEnum direction);
    }

    /// <summary>
    /// Each get and set is its own slot, getter before setter, so the three read-write properties
    /// fill six slots, with UniqueReference's getter first and PresetData's setter last.
    /// </summary>
    [Guid("B5F24F07-849F-4BC4-B43C-5CFE47A0CDF3")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPTZPresetData
    {
        [DispId(1610678272)]
        string UniqueReference
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(1610678274)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(1610678276)]
        string PresetData
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Read-only view of a preset, giving a description and a number.
    /// </summary>
    [Guid("F26CE9ED-E256-4EC1-BF11-E00CAA0D75D9")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPTZPresetInfo
    {
        [DispId(1610678272)]
        string Description
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610678273)]
        int Number
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }

    [Guid("2F0929F9-F6FC-45A7-98FB-E27183131EFB")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPTZVariable
    {
        /// <summary>
        /// Each axis gets its own speed ratio and direction, so pan and tilt can move at different
        /// rates in one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PanTilt([In] double panSpeedRatio, [In] PanDirectionEnum panDirection, [In] double tiltSpeedRatio, [In] TiltDirectionEnum tiltDirection);
    }

    [Guid("F4D26715-9B1F-4ABF-80E4-C1BB43AF35C6")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPTZZoomController
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Zoom([In] double speedRatio, [In] ZoomDirectionEnum direction);
    }

    /// <summary>
    /// Both methods take no arguments and return nothing.
    /// </summary>
    [Guid("CC2B54B4-0E50-4749-8B46-CF7ADAD92CFA")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRecordingControl
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void StartRecording();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void StopRecording();
    }

    [Guid("2EF677A3-FA43-47B1-839B-6733B838CEE0")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStreamingMediaForRecordingURL
    {
        /// <summary>
        /// The BSTR result is turned into a managed string by the marshaller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StreamingMediaForRecordingURL();
    }

    [Guid("435C175B-ABF5-4982-A09A-01544AB8638E")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStreamingMediaURL
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StreamingMediaURL();
    }

    [Guid("ED65EB53-0AC5-44D6-AFDD-6FD1835FE1E4")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITagVideoControl
    {
        /// <summary>
        /// Takes a start and end time, both sent as OLE Automation dates.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void TagVideo([In] DateTime tagVideoStartDateTime, [In] DateTime tagVideoEndDateTime);
    }

    /// <summary>
    /// Two read-write strings give four slots: VideoChannel get and set, then DisplayText get and
    /// set.
    /// </summary>
    [Guid("5E062649-81A7-486F-B410-A8A4BD78C6E9")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoChannelDetails
    {
        [DispId(1610678272)]
        string VideoChannel
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }

        [DispId(1610678274)]
        string DisplayText
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// The count and the items by index, numbered from 1.
    /// </summary>
    [Guid("D772EDD5-5149-4019-BC85-90EB4A1FB00F")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoChannelDetailsCollection
    {
        /// <summary>
        /// With indexing from 1, a Count of 3 means the valid indexes are 1, 2 and 3.
        /// </summary>
        [DispId(1610678272)]
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The indexer reaches COM as the second slot, a getter named get_Item; DispId 0 marks it
        /// as the default member for late-bound callers but does not affect these vtable calls.
        /// </summary>
        [DispId(0)]
        IVideoChannelDetails this[int index]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [Guid("3BF5147F-5F4D-4C88-8216-D6B0E618667F")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoChannelDetailsProvider
    {
        /// <summary>
        /// Gives the collection whose Count and indexer list the channels.
        /// </summary>
        [DispId(1610678272)]
        IVideoChannelDetailsCollection VideoChannelDetails
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Values follow declaration order from 0: PTZ_UNSUPPORTED is 0, PTZ_ON is 1, PTZ_OFF is 2. The
    /// native side sees only these integers, so reordering changes their meaning.
    /// </summary>
    public enum PTZSettings
    {
        PTZ_UNSUPPORTED,
        PTZ_ON,
        PTZ_OFF
    }

    /// <summary>
    /// PTZ_PAN_LEFT is 0 and PTZ_PAN_RIGHT is 1; TiltDirectionEnum and ZoomDirectionEnum follow the
    /// same pattern, with the first member 0.
    /// </summary>
    public enum PanDirectionEnum
    {
        PTZ_PAN_LEFT,
        PTZ_PAN_RIGHT
    }

    public enum TiltDirectionEnum
    {
        PTZ_TILT_UP,
        PTZ_TILT_DOWN
    }

    public enum ZoomDirectionEnum
    {
        PTZ_ZOOM_IN,
        PTZ_ZOOM_OUT
    }
}

/*
 * Gives managed code typed access to a native video component: choosing a camera and aspect ratio,
 * live and recorded playback, skipping, pausing, playback speed, audio muting and timeline
 * scrolling. Each capability is a separate interface identified by its GUID. Casting a COM object
 * to one of these interfaces performs a QueryInterface, which throws InvalidCastException if the
 * object does not implement it. Members keep their declared order because each call goes through
 * the matching vtable slot.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SymVideo {
    /// <summary>
    /// Mirrors the native enum; values are positional from zero, so inserting or reordering members
    /// changes what the native side receives.
    /// </summary>
    public enum AspectRatioEnum
    {
        /// <summary>
        /// Sent to the native side as 0.
        /// </summary>
        ASPECT_LOCK,
        /// <summary>
        /// Sent to the native side as 1.
        /// </summary>
        ASPECT_STRETCH
    }

    [ComImport]
    [Guid("459346C9-EF99-4CFB-B840-04E69A931B8D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAudio
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ListenToAudio();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MuteAudio();
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsMuted();
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsAudio();
    }

    [ComImport]
    [Guid("81CC5750-2A91-45F9-9237-1F0D768A50F9")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRecordedVideo
    {
        /// <summary>
        /// The start and end times are marshaled as OLE Automation DATE values rather than as .NET
        /// ticks.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PlayRecorded([In] DateTime start, [In] DateTime end);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SkipToStart();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SkipToEnd();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SkipForward();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SkipBack();
    }

    [ComImport]
    [Guid("CA7A273B-7718-45F9-B0A7-449B5B10F718")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITimelineIntegration
    {
        /// <summary>
        /// The native implementation decides the answer for the given moment, and this interface
        /// states no rule for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool AllowScrollingVideo([In] DateTime dateTime);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AdjustTimeFrame([In] DateTime newVal, [In] bool findNearest);
    }

    [ComImport]
    [Guid("F701765F-0979-404A-B3E0-D17508B13F91")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideo
    {
        /// <summary>
        /// The property is typed as object and marshaled as IUnknown, so any COM object can be
        /// assigned to it. A managed object assigned here is handed to the native side through a
        /// COM-callable wrapper.
        /// </summary>
        [DispId(0x60020000)]
        object Camera { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.IUnknown)] get; [MethodImpl(MethodImplOptions.InternalCall)]
                             [param: In][param: MarshalAs(UnmanagedType.IUnknown)] set; }

        /// <summary>
        /// The property has only a setter, so the current ratio cannot be read back through this
        /// interface.
        /// </summary>
        [DispId(0x60020002)]
        AspectRatioEnum AspectRatio { [param: In][MethodImpl(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// The native DATE result is converted back to a DateTime.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        DateTime GetFrameTime();
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsVideoInitialised();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void PlayLive();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Pause();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Resume();
    }

    [ComImport]
    [Guid("298FFC6E-242C-4D14-ACC6-2403496A805A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoPlayback
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IncreaseSpeed();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DecreaseSpeed();
        /// <summary>
        /// The speed is read-only here and changes only through IncreaseSpeed and DecreaseSpeed.
        /// </summary>
        [DispId(0x60020002)]
        double PlaybackSpeed { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [ComImport]
    [Guid("A3F1FC9B-CEB3-4303-914D-1AA5BBC3BEC4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoState
    {
        /// <summary>
        /// The property has no setter; pausing is requested through IVideo.Pause and Resume.
        /// </summary>
        [DispId(0x60020000)]
        bool IsVideoPaused { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}

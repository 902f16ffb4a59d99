/*
 * Wraps a native play-manager library as one RTSP player built from three handles: a system handle
 * for the connection, a media-source handle for a live or playback stream, and a viewer handle
 * that draws into a window. Methods check these handles, so PlayerCreate must succeed before
 * ConnectionInfo_Set or Connect act, and the playback controls need an open source. Opening a
 * source attaches the viewer to it, and MediaClose detaches it. Static counters under lockObject
 * give each instance an ID and count live players, so the first player initializes the native
 * library and the last one finalized releases it. Times cross as whole seconds since 1970 UTC.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RtspPlayer
{
    /// <summary>
    /// Holds at most one system, one viewer and one media-source handle at a time; a zero handle
    /// means that part is not created or not open.
    /// </summary>
    class RtspPlayerCS : IDisposable
    {
        /// <summary>
        /// Viewer volume, read once when ViewerCreate succeeds.
        /// </summary>
        private int volume;

        /// <summary>
        /// Guards lockID and lockCount across all instances.
        /// </summary>
        public static readonly object lockObject = new object();
        /// <summary>
        /// Last ID handed out; the constructor pre-increments it, so IDs start at 1 and restart
        /// from 1 after the last instance is finalized.
        /// </summary>
        public static int lockID = 0;
        /// <summary>
        /// Number of instances constructed and not yet finalized.
        /// </summary>
        public static int lockCount = 0;
        /// <summary>
        /// Set when PlayManagerDLL_Initialize has been called and cleared when
        /// PlayManagerDLL_Release is called.
        /// </summary>
        public static bool is_dll_init = false;

        /// <summary>
        /// This instance's ID, passed to the native create calls as both the system ID and the view
        /// ID.
        /// </summary>
        int m_ID = 0;

        /// <summary>
        /// Native imports: handles come back as IntPtr and are only stored and passed back, and int
        /// results are cast to XPlayerManagerError by the wrapper methods.
        /// </summary>
        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManagerDLL_Initialize();
        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManagerDLL_Release();

        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManagerDLL_TimeOut_Set(int nTimeOut);


        [DllImport("PlayManagerDll.dll")]
        private static extern IntPtr PlayManager_Create(int nSystemID, fTypedefEventCallback eventCB, IntPtr pcbUserData);
        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManager_Release(IntPtr hSystem);

        /// <summary>
        /// Strings are passed as byte arrays that the caller has already NUL-terminated.
        /// </summary>
        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManager_ConnectionInfo_Set(IntPtr hSystem, byte[] szAddress, int nPort, int nHttpPort, byte[] szUserID, byte[] szPassword, byte[] szUrl, int lMediaProtocalType = 0x00000004, byte[] szAuthScheme = null);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_Connect(IntPtr hSystem, bool bForced, bool bReconnect, bool isAsync);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_Disconnect(IntPtr hSystem);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_ViewAdd(IntPtr hMediaSource, IntPtr hViewer);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_ViewRemove(IntPtr hMediaSource, IntPtr hViewer);

        /// <summary>
        /// Writes the new media-source handle straight into the out argument, which the callers
        /// point at m_pMediaSource.
        /// </summary>
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaOpenLive(IntPtr hSystem, out IntPtr phMediaSource);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaClose(IntPtr hSystem, IntPtr hMediaSource);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaOpenPlayback(IntPtr hSystem, int tStart, int tEnd, out IntPtr phMediaSource);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaPlay(IntPtr hSystem, double dSpeed, int tStart);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaPause(IntPtr hSystem);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaFastPlay(IntPtr hSystem, bool bForward, int lTime);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaSeek(IntPtr hSystem, int tStart);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_MediaFrameAdvance(IntPtr hSystem, int nDelta, int tPos);

        [DllImport("PlayManagerDll.dll")]
        private static extern IntPtr PlayManager_ViewCreate(int nViewID, IntPtr hDrawWnd, IntPtr hTopWnd, fTypedefViewerEventCallback eventCB, IntPtr pcbUserData);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_ViewDestory(IntPtr hViewer);

        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManager_View_PlaySpeed_Set(IntPtr hViewer, double dPlaySpeed);
        [DllImport("PlayManagerDll.dll")]
        private static extern double PlayManager_View_PlaySpeed_Get(IntPtr hViewer);

        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_Media_GetPlaySpeed(IntPtr hSystem);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_Media_GetPlayTime(IntPtr hSystem);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_View_GetTime(IntPtr hViewer);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_IsPlaying(IntPtr hSystem);

        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_View_GetSound(IntPtr hViewer);
        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManager_View_SetSound(IntPtr hViewer, int soundOnOff);
        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManager_View_SetVolume(IntPtr hViewer, int nVolume);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_View_GetVolume(IntPtr hViewer);

        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_View_ImageSize(IntPtr hViewer, out int width, out int height);
        [DllImport("PlayManagerDll.dll")]
        private static extern int PlayManager_View_MediaSource(IntPtr hViewer);

        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManager_View_FrameResultionChangeEvent_Set(IntPtr hViewer, fTypedefFrameResolutionChangeCallback eventCB, IntPtr pcbUserData);
        [DllImport("PlayManagerDll.dll")]
        private static extern void PlayManager_View_SetWindowRect(IntPtr hViewer, int left, int top, int right, int bottom);

        /// <summary>
        /// Raised with the new frame size and view ID; FrameResolutionChangeCallback decides which
        /// thread it runs on.
        /// </summary>
        public event EventHandler<FrameResolutionChangeEventArgs> FrameResolutionChange;
        private IntPtr m_hSystem = IntPtr.Zero;
        private IntPtr m_hViewer = IntPtr.Zero;
        /// <summary>
        /// Nonzero while a live or playback source is open; IsConnected, IsPlaying and the playback
        /// controls test it.
        /// </summary>
        private IntPtr m_pMediaSource = IntPtr.Zero;
        /// <summary>
        /// Play speed as a whole number, kept between 1 and 10 by IncreaseSpeed and DecreaseSpeed
        /// and reset to 1 by the open, close and disconnect calls.
        /// </summary>
        private int m_dPlaySpeed = 1;
        private readonly SynchronizationContext syncContext = AsyncOperationManager.SynchronizationContext;

        /// <summary>
        /// While is_dll_init is false, constructing an instance initializes the native library; the
        /// lock then hands out a unique ID and counts the instance. Example: three players built in
        /// a row get IDs 1, 2 and 3, and lockCount becomes 3.
        /// </summary>
        public RtspPlayerCS()
        {
            if (!is_dll_init)
            {
                is_dll_init = true;
                PlayManagerDLL_Initialize();
            }
            lock (lockObject)
            {
                m_ID = ++lockID;
                ++lockCount;
            }
        }
        /// <summary>
        /// Runs on the finalizer thread and undoes the constructor's count; the last instance
        /// resets the ID counter and releases the native library, so the next player constructed
        /// initializes it again.
        /// </summary>
        ~RtspPlayerCS()
        {
            lock (lockObject)
            {
                --lockCount;
                // Clamps the count so that extra decrements cannot leave it negative.
                if (lockCount < 0)
                    lockCount = 0;

                if (0 == lockCount)
                {
                    lockID = 0;
                    if (is_dll_init)
                    {
                        is_dll_init = false;
                        PlayManagerDLL_Release();
                    }
                }
            }
        }

        private void DebugLog(string txt)
        {
            // The prefix shows the shared lockID right-aligned in two columns, so 3 prints as "
            // 3", followed by this object's hash code as eight hex digits.
            Trace.WriteLine(string.Format("[PlayerCS][{0,2}][{1}]{2}", lockID, GetHashCode().ToString("X8"), txt));
        }

        public void Dispose()
        {
        }

        public int GetID()
        {
            return m_ID;
        }

        /// <summary>
        /// Calling it again while a system exists does nothing and reports success; otherwise the
        /// system handle is created with this instance's ID and the given user data.
        /// </summary>
        public bool PlayerCreate(fTypedefEventCallback eventCB, IntPtr pcbUserData)
        {
            if (m_hSystem != IntPtr.Zero)
            {
                return true;
            }

            m_hSystem = PlayManager_Create(m_ID, null, pcbUserData);
            if (m_hSystem == IntPtr.Zero)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Releases the native system and clears the handle, so repeated calls do nothing after the
        /// first.
        /// </summary>
        public void PlayerDestroy()
        {
            if (m_hSystem != IntPtr.Zero)
            {
                PlayManager_Release(m_hSystem);
            }
            m_hSystem = IntPtr.Zero;
        }

        /// <summary>
        /// Does nothing until PlayerCreate has succeeded. Strings go to native code as
        /// NUL-terminated UTF-8 bytes, and a null argument throws in GetBytes. The value 4 is passed as the media protocol
        /// type.
        /// </summary>
        public void ConnectionInfo_Set(string address, int port, int httpPort, string userId, string pass, string url, string authScheme = "Basic")
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return;
            }

            byte[] buffAddress = Encoding.UTF8.GetBytes(address + "\0");
            byte[] buffID = Encoding.UTF8.GetBytes(userId + "\0");
            byte[] buffPW = Encoding.UTF8.GetBytes(pass + "\0");
            byte[] buffUrl = Encoding.UTF8.GetBytes(url + "\0");
            byte[] buffScheme = Encoding.UTF8.GetBytes(authScheme + "\0");
            PlayManager_ConnectionInfo_Set(m_hSystem, buffAddress, port, httpPort, buffID, buffPW, buffUrl, 4, buffScheme);
        }
        /// <summary>
        /// Returns ERR_NOT_INITIALIZE when no system exists; otherwise connects with the forced,
        /// reconnect and async flags all false and returns the native code as an enum value.
        /// </summary>
        public XPlayerManagerError Connect()
        {
            if(m_hSystem == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }
            return (XPlayerManagerError)PlayManager_Connect(m_hSystem, false, false, false);
        }
        /// <summary>
        /// With no system it counts as already disconnected; the speed reset makes the next
        /// playback start at speed 1.
        /// </summary>
        public XPlayerManagerError Disconnect()
        {
            if(m_hSystem == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }
            m_dPlaySpeed = 1;
            return (XPlayerManagerError)PlayManager_Disconnect(m_hSystem);
        }
        /// <summary>
        /// Checks only the stored handles, without asking native code: true once a source is open
        /// on a created system.
        /// </summary>
        public bool IsConnected()
        {
            if(m_pMediaSource == IntPtr.Zero)
            {
                return false;
            }
            if(m_hSystem == IntPtr.Zero)
            {
                return false;
            }
            return true;
        }
        public bool IsPlaying()
        {
            if(m_pMediaSource == IntPtr.Zero)
            {
                return false;
            }
            if(m_hSystem == IntPtr.Zero)
            {
                return false;
            }

            // Any nonzero native value counts as playing.
            if(PlayManager_IsPlaying(m_hSystem) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Speed is reset even when a source is already open; in that case success is returned
        /// without reopening.
        /// </summary>
        public XPlayerManagerError LiveOpen()
        {
            m_dPlaySpeed = 1;
            if (m_pMediaSource != IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }

            // The viewer is set to speed 1 before the stream opens.
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, 1);
            }
            int ret = PlayManager_MediaOpenLive(m_hSystem, out m_pMediaSource);
            // The viewer is attached only when the open succeeds; on failure the native code is
            // returned unchanged.
            if (ret == (int)XPlayerManagerError.ERR_SUCCESS)
            {
                PlayManager_ViewAdd(m_pMediaSource, m_hViewer);
            }
            return (XPlayerManagerError)ret;
        }
        /// <summary>
        /// Closes the source, detaches the viewer and clears the handle, in that order; the handle
        /// is cleared even when the close fails, and the close result is returned.
        /// </summary>
        public XPlayerManagerError MediaClose()
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }

            m_dPlaySpeed = 1;
            int ret = PlayManager_MediaClose(m_hSystem, m_pMediaSource);
            PlayManager_ViewRemove(m_pMediaSource, m_hViewer);
            m_pMediaSource = IntPtr.Zero;
            return (XPlayerManagerError)ret;
        }
        public XPlayerManagerError Playback_Open(DateTime dtPlay)
        {
            m_dPlaySpeed = 1;
            if (m_pMediaSource != IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }

            // Converts to whole seconds since 1970-01-01 UTC and drops any fraction, so 1970-01-02
            // 00:00:30 UTC gives 86430; ToUniversalTime treats a DateTime of unspecified kind as
            // local time.
            TimeSpan ts = dtPlay.ToUniversalTime() - new DateTime(1970, 1, 1);
            int nTime = (int)ts.TotalSeconds;

            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, 1);
            }
            // Opens from nTime with -1 as the end time.
            int ret = PlayManager_MediaOpenPlayback(m_hSystem, nTime, -1, out m_pMediaSource);
            if (ret == (int)XPlayerManagerError.ERR_SUCCESS)
            {
                PlayManager_ViewAdd(m_pMediaSource, m_hViewer);
            }
            return (XPlayerManagerError)ret;
        }
        /// <summary>
        /// Pauses the source and sets the viewer speed to 0; m_dPlaySpeed is left as it was, so
        /// Resume can restore it.
        /// </summary>
        public XPlayerManagerError Playback_Pause()
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            int ret = PlayManager_MediaPause(m_hSystem);
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, 0);
            }
            return (XPlayerManagerError)ret;
        }
        /// <summary>
        /// Plays again from dtPlay at the stored speed, updating the viewer before the source.
        /// </summary>
        public XPlayerManagerError Resume(DateTime dtPlay)
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            TimeSpan ts = dtPlay.ToUniversalTime() - new DateTime(1970, 1, 1);
            int nTime = (int)ts.TotalSeconds;

            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, m_dPlaySpeed);
            }
            int ret = (int)PlayManager_MediaPlay(m_hSystem, m_dPlaySpeed, nTime);
            return (XPlayerManagerError)ret;
        }
        /// <summary>
        /// Plays from dtPlay at nSpeed but leaves m_dPlaySpeed unchanged, so GetPlaySpeed, Resume
        /// and the speed steps keep working from the stored value rather than nSpeed.
        /// </summary>
        public XPlayerManagerError Playback_Play(DateTime dtPlay, int nSpeed)
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            TimeSpan ts = dtPlay.ToUniversalTime() - new DateTime(1970, 1, 1);
            int nTime = (int)ts.TotalSeconds;

            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, nSpeed);
            }
            int ret = PlayManager_MediaPlay(m_hSystem, nSpeed, nTime);
            return (XPlayerManagerError)ret;
        }
        /// <summary>
        /// Moves the play position without changing the speed or the viewer.
        /// </summary>
        public XPlayerManagerError Playback_Seek(DateTime dtPlay)
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            TimeSpan ts = dtPlay.ToUniversalTime() - new DateTime(1970, 1, 1);
            int nTime = (int)ts.TotalSeconds;

            int ret = PlayManager_MediaSeek(m_hSystem, nTime);
            return (XPlayerManagerError)ret;
        }
        public XPlayerManagerError Playback_FastPlay(DateTime dtPlay)
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }
            TimeSpan ts = dtPlay.ToUniversalTime() - new DateTime(1970, 1, 1);
            int nTime = (int)ts.TotalSeconds;

            // Passes true as the forward flag, with dtPlay converted to seconds as the time.
            int ret = PlayManager_MediaFastPlay(m_hSystem, true, nTime);
            return (XPlayerManagerError)ret;
        }
        /// <summary>
        /// Asks native code to advance one frame, passing 0 for both the delta and the position.
        /// </summary>
        public XPlayerManagerError Playback_NextFrame()
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }
            int ret = PlayManager_MediaFrameAdvance(m_hSystem, 0, 0);
            return (XPlayerManagerError)ret;
        }
        public bool IsPause()
        {
            return false;
        }

        /// <summary>
        /// Raises the speed by one step and plays again from dtPlay at the new speed. At 10 or
        /// above it stores 10 and returns success without a native call. Example: speed 4 becomes
        /// 5, and both the viewer and the source receive 5.
        /// </summary>
        public XPlayerManagerError IncreaseSpeed(DateTime dtPlay)
        {
            XPlayerManagerError ret = XPlayerManagerError.ERR_SUCCESS;
            if (m_dPlaySpeed >= 10)
            {
                m_dPlaySpeed = 10;
                return ret;
            }
            ++m_dPlaySpeed;

            TimeSpan ts = dtPlay.ToUniversalTime() - new DateTime(1970, 1, 1);
            int nTime = (int)ts.TotalSeconds;

            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, m_dPlaySpeed);
            }
            ret = (XPlayerManagerError)PlayManager_MediaPlay(m_hSystem, m_dPlaySpeed, nTime);
            return ret;
        }
        /// <summary>
        /// Works like IncreaseSpeed with a floor of 1 instead of a ceiling: speed 2 becomes 1 and
        /// is sent to native code, while at 1 or below it stores 1 and returns success without a
        /// call. With no open source it returns ERR_NOT_INITIALIZE.
        /// </summary>
        public XPlayerManagerError DecreaseSpeed(DateTime dtPlay)
        {
            XPlayerManagerError ret = XPlayerManagerError.ERR_SUCCESS;
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }
            if (m_dPlaySpeed <= 1)
            {
                m_dPlaySpeed = 1;
                return ret;
            }
            --m_dPlaySpeed;

            TimeSpan ts = dtPlay.ToUniversalTime() - new DateTime(1970, 1, 1);
            int nTime = (int)ts.TotalSeconds;

            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, m_dPlaySpeed);
            }
            ret = (XPlayerManagerError)PlayManager_MediaPlay(m_hSystem, m_dPlaySpeed, nTime);
            return ret;
        }

        /// <summary>
        /// Creates the viewer for this instance's ID, drawing into hDrawWnd with hTopWnd as the top
        /// window. The result is stored even when creation fails, in which case m_hViewer becomes
        /// zero and the method returns false.
        /// </summary>
        public bool ViewerCreate(IntPtr hDrawWnd, IntPtr hTopWnd, fTypedefViewerEventCallback eventCB, IntPtr pcbUserData)
        {
            m_hViewer = PlayManager_ViewCreate(m_ID, hDrawWnd, hTopWnd, null, pcbUserData);
            if (m_hViewer != IntPtr.Zero)
            {
                volume = PlayManager_View_GetVolume(m_hViewer);
            }

            if (m_hViewer == IntPtr.Zero)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Detaches the viewer from any source by passing a zero source handle, then destroys it;
        /// the field is cleared in both cases.
        /// </summary>
        public void ViewerDestory()
        {
            if (m_hViewer != IntPtr.Zero)
            {
                DebugLog("PlayManager_ViewRemove");
                PlayManager_ViewRemove(IntPtr.Zero, m_hViewer);
                DebugLog("PlayManager_ViewDestory");
                PlayManager_ViewDestory(m_hViewer);
            }
            m_hViewer = IntPtr.Zero;
        }

        /// <summary>
        /// Returns null when no player exists or when the native time is 0. The native time counts
        /// seconds from 1970-01-01 UTC; the result is that time in the local zone.
        /// </summary>
        public DateTime? GetPlayTime()
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return null;
            }

            int nTime = PlayManager_Media_GetPlayTime(m_hSystem);
            if (nTime == 0)
            {
                return null;
            }

            DateTime playTime = new DateTime(1970, 1, 1).AddSeconds(nTime);
            return playTime.ToLocalTime();
        }
        /// <summary>
        /// Returns the stored step speed, which changes only through the open, close, disconnect
        /// and speed-step calls.
        /// </summary>
        public int GetPlaySpeed()
        {
            return m_dPlaySpeed;
        }
        /// <summary>
        /// Tests bit 0x0002 of the native media-source value, so 3 gives true and 1 gives false;
        /// with no viewer the answer is false.
        /// </summary>
        public bool IsAudio()
        {
            bool bool_Audio = false;
            if (m_hViewer != IntPtr.Zero)
            {
                int audioStreamCount = PlayManager_View_MediaSource(m_hViewer);
                if ((audioStreamCount & 0x0002) == 2)
                {
                    bool_Audio = true;
                }
            }
            return bool_Audio;
        }
        /// <summary>
        /// With no viewer it reports muted; otherwise a native sound state of 0 means muted and any
        /// other value means sound on.
        /// </summary>
        public bool IsMuted()
        {
            bool bool_Muted = true;
            if (m_hViewer != IntPtr.Zero)
            {
                if (0 == PlayManager_View_GetSound(m_hViewer))
                {
                    bool_Muted = true;
                }
                else
                {
                    bool_Muted = false;
                }
            }
            return bool_Muted;
        }
        /// <summary>
        /// Turns sound on by passing 1; does nothing when no viewer exists.
        /// </summary>
        public void ListenToAudio()
        {
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_SetSound(m_hViewer, 1);
            }
            return;
        }

        /// <summary>
        /// Turns sound off by passing 0; does nothing when no viewer exists.
        /// </summary>
        public void MuteAudio()
        {
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_SetSound(m_hViewer, 0);
            }
            return;
        }

        /// <summary>
        /// With no viewer the caller's width and height keep their values; otherwise native code
        /// overwrites both.
        /// </summary>
        public void GetImageSize(ref int width, ref int height)
        {
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_ImageSize(m_hViewer, out width, out height);
            }
            return;
        }
        /// <summary>
        /// Parameters arrive top first, but the native call takes left first, so the first two are
        /// swapped when passed on.
        /// </summary>
        public void SetWindowRect(int top, int left, int right, int bottom)
        {
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_SetWindowRect(m_hViewer, left, top, right, bottom);
            }
            return;
        }
        /// <summary>
        /// Expects args to be a FrameResolutionChangeEventArgs; any other type throws
        /// InvalidCastException, and null reaches the handlers as null.
        /// </summary>
        private void OnFrameResolutionChange(object args)
        {
            FrameResolutionChangeEventArgs resArg = (FrameResolutionChangeEventArgs)args;
            FrameResolutionChange?.Invoke(this, resArg);
        }
        /// <summary>
        /// Logs the new size, then raises FrameResolutionChange only if it has subscribers. The
        /// event fires 200 ms later from a thread-pool task, so handlers run on a thread-pool
        /// thread rather than the thread that called this method, and this method returns before
        /// the event fires.
        /// </summary>
        private void FrameResolutionChangeCallback(int viewID, int nWidth, int nHeight, IntPtr pUserData)
        {
            DebugLog(string.Format("View[{0}]: Width={1} Height={2}", viewID, nWidth, nHeight));
            if (FrameResolutionChange != null)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(200);
                    FrameResolutionChangeEventArgs args = new FrameResolutionChangeEventArgs();
                    args.Width = nWidth;
                    args.Height = nHeight;
                    args.ViewID = viewID;
                    // Subscribers may change during the delay, so the event is checked again
                    // before it is raised.
                    FrameResolutionChange?.Invoke(this, args);
                });
            }
        }
    }
}

/*
 * Wraps a native playback library loaded at run time from PlayManagerDll.dll, which sits beside
 * the executing assembly. LoadDLL binds each export by name to a delegate field, and the public
 * methods forward to those delegates. Static fields shared by all instances count live objects, so
 * the library's global initialize runs for the first instance built and its global release when
 * the last one is finalized; each instance also gets a sequential ID that it passes to the native
 * create calls. Per instance, the code needs PlayerCreate before ConnectionInfo_Set, Connect and
 * the media calls, and ViewerCreate before LiveOpen or Playback_Open if the viewer is to be
 * attached. Teardown runs through MediaClose, ViewerDestory and PlayerDestroy, and the three
 * handle fields record how far an instance has progressed.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;

namespace RtspPlayer
{
    /// <summary>
    /// Holds three native handles per instance plus a module handle. Dispose is empty, so leaving a
    /// using block releases nothing. The finalizer only updates the shared count, calls the global
    /// release for the last instance and drops this instance's reference to the module.
    /// </summary>
    public class RtspPlayerProxy : IDisposable
    {
        #region FUNCTION_POINTER

        /// <summary>
        /// Each delegate type here matches one export of the native module, and its field stays
        /// null until LoadDLL finds that export. A wrapper that calls a null field throws
        /// NullReferenceException. With no UnmanagedFunctionPointer attribute, the delegates bound
        /// in LoadDLL use the default Winapi calling convention.
        /// </summary>
        private delegate void DelegatePlayManagerDLL_Initialize();
        private DelegatePlayManagerDLL_Initialize PlayManagerDLL_Initialize = null;

        private delegate void DelegatePlayManagerDLL_Release();
        private DelegatePlayManagerDLL_Release PlayManagerDLL_Release = null;

        private delegate int DelegatePlayManagerDLL_TimeOut_Set(int nTimeOut);
        private DelegatePlayManagerDLL_TimeOut_Set PlayManagerDLL_TimeOut_Set = null;

        /// <summary>
        /// Receives the instance's m_ID as the system ID along with the event callback. The
        /// marshaled function pointer does not keep eventCB alive, so the caller must hold a
        /// reference to it for as long as native code may call it.
        /// </summary>
        private delegate IntPtr DelegatePlayManager_Create(int nSystemID, fTypedefEventCallback eventCB, IntPtr pcbUserData);
        private DelegatePlayManager_Create PlayManager_Create = null;

        private delegate void DelegatePlayManager_Release(IntPtr hSystem);
        private DelegatePlayManager_Release PlayManager_Release = null;

        /// <summary>
        /// The default of 4 for the protocol type applies whenever the call leaves it out.
        /// </summary>
        private delegate void DelegatePlayManager_ConnectionInfo_Set(IntPtr hSystem, byte[] szAddress, int nPort, int nHttpPort, byte[] szUserID, byte[] szPassword, byte[] szUrl, int lMediaProtocalType = 4, byte[] szAuthScheme = null);
        private DelegatePlayManager_ConnectionInfo_Set PlayManager_ConnectionInfo_Set = null;

        /// <summary>
        /// The three bool flags marshal as 4-byte Win32 BOOL values by default; Connect passes
        /// false for all of them.
        /// </summary>
        private delegate int DelegatePlayManager_Connect(IntPtr hSystem, bool bForced, bool bReconnect, bool isAsync);
        private DelegatePlayManager_Connect PlayManager_Connect = null;

        private delegate int DelegatePlayManager_Disconnect(IntPtr hSystem);
        private DelegatePlayManager_Disconnect PlayManager_Disconnect = null;

        private delegate int DelegatePlayManager_ViewAdd(IntPtr hMediaSource, IntPtr hViewer);
        private DelegatePlayManager_ViewAdd PlayManager_ViewAdd = null;

        private delegate int DelegatePlayManager_ViewRemove(IntPtr hMediaSource, IntPtr hViewer);
        private DelegatePlayManager_ViewRemove PlayManager_ViewRemove = null;

        /// <summary>
        /// The out parameter lets native code write the new media source handle; LiveOpen binds it
        /// directly to m_pMediaSource.
        /// </summary>
        private delegate int DelegatePlayManager_MediaOpenLive(IntPtr hSystem, out IntPtr phMediaSource);
        private DelegatePlayManager_MediaOpenLive PlayManager_MediaOpenLive = null;

        private delegate int DelegatePlayManager_MediaClose(IntPtr hSystem, IntPtr hMediaSource);
        private DelegatePlayManager_MediaClose PlayManager_MediaClose = null;

        /// <summary>
        /// tStart and tEnd are whole UTC seconds since 1970 as computed in Playback_Open, which
        /// passes -1 for tEnd.
        /// </summary>
        private delegate int DelegatePlayManager_MediaOpenPlayback(IntPtr hSystem, int tStart, int tEnd, out IntPtr phMediaSource);
        private DelegatePlayManager_MediaOpenPlayback PlayManager_MediaOpenPlayback = null;

        private delegate int DelegatePlayManager_MediaPlay(IntPtr hSystem, double dSpeed, int tStart);
        private DelegatePlayManager_MediaPlay PlayManager_MediaPlay = null;

        private delegate int DelegatePlayManager_MediaPause(IntPtr hSystem);
        private DelegatePlayManager_MediaPause PlayManager_MediaPause = null;

        private delegate int DelegatePlayManager_MediaFastPlay(IntPtr hSystem, bool bForward, int lTime);
        private DelegatePlayManager_MediaFastPlay PlayManager_MediaFastPlay = null;

        private delegate int DelegatePlayManager_MediaSeek(IntPtr hSystem, int tStart);
        private DelegatePlayManager_MediaSeek PlayManager_MediaSeek = null;

        private delegate int DelegatePlayManager_MediaFrameAdvance(IntPtr hSystem, int nDelta, int tPos);
        private DelegatePlayManager_MediaFrameAdvance PlayManager_MediaFrameAdvance = null;

        /// <summary>
        /// nViewID receives m_ID, so a viewer and its system carry the same number.
        /// </summary>
        private delegate IntPtr DelegatePlayManager_ViewCreate(int nViewID, IntPtr hDrawWnd, IntPtr hTopWnd, fTypedefViewerEventCallback eventCB, IntPtr pcbUserData);
        private DelegatePlayManager_ViewCreate PlayManager_ViewCreate = null;

        private delegate int DelegatePlayManager_ViewDestory(IntPtr hViewer);
        private DelegatePlayManager_ViewDestory PlayManager_ViewDestory = null;

        /// <summary>
        /// Takes the speed as a double, while PlayManager_Media_GetPlaySpeed returns an int;
        /// Playback_Play widens its integer speed to call this.
        /// </summary>
        private delegate void DelegatePlayManager_View_PlaySpeed_Set(IntPtr hViewer, double dPlaySpeed);
        private DelegatePlayManager_View_PlaySpeed_Set PlayManager_View_PlaySpeed_Set = null;

        private delegate double DelegatePlayManager_View_PlaySpeed_Get(IntPtr hViewer);
        private DelegatePlayManager_View_PlaySpeed_Get PlayManager_View_PlaySpeed_Get = null;

        private delegate int DelegatePlayManager_Media_GetPlaySpeed(IntPtr hSystem);
        private DelegatePlayManager_Media_GetPlaySpeed PlayManager_Media_GetPlaySpeed = null;

        private delegate int DelegatePlayManager_Media_GetPlayTime(IntPtr hSystem);
        private DelegatePlayManager_Media_GetPlayTime PlayManager_Media_GetPlayTime = null;

        private delegate int DelegatePlayManager_View_GetTime(IntPtr hViewer);
        private DelegatePlayManager_View_GetTime PlayManager_View_GetTime = null;


        /// <summary>
        /// IsPlaying reads the returned int as a flag: 0 means not playing and any other value
        /// means playing.
        /// </summary>
        private delegate int DelegatePlayManager_IsPlaying(IntPtr hSystem);
        private DelegatePlayManager_IsPlaying PlayManager_IsPlaying = null;
        #endregion FUNCTION_POINTER

        #region DLL_API

        /// <summary>
        /// GetProcAddress takes only ANSI names, and CharSet.Ansi converts the export names that
        /// LoadDLL passes into that form.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "GetProcAddress")]
        private static extern IntPtr GetProcAddress
        (
            IntPtr hModule,
            string procName
        );

        [DllImport("Kernel32", CharSet = CharSet.Ansi, EntryPoint = "LoadLibrary", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr LoadLibrary
        (
            [MarshalAs(UnmanagedType.LPStr)] string lpFileName
        );

        [DllImport("Kernel32", CharSet = CharSet.Ansi, EntryPoint = "LoadLibraryA", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr LoadLibraryA
        (
            [MarshalAs(UnmanagedType.LPStr)] string lpFileName
        );

        /// <summary>
        /// LoadDLL calls this Unicode form, so the full path reaches Windows as UTF-16 and
        /// non-ASCII folder names stay intact.
        /// </summary>
        [DllImport("Kernel32", CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryW", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr LoadLibraryW
        (
            string lpFileName
        );

        [DllImport("Kernel32", CharSet = CharSet.Ansi, EntryPoint = "LoadLibraryExA", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr LoadLibraryExA
        (
            string lpFileName,
            IntPtr hFile,
            int dwFlags
        );

        [DllImport("Kernel32", CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryExW", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr LoadLibraryExW
        (
            string lpFileName,
            IntPtr hFile,
            int dwFlags
        );

        /// <summary>
        /// Returns nonzero on success. Windows counts loads of the same module, so each instance's
        /// LoadLibraryW adds one reference and each finalizer's FreeLibrary removes one.
        /// </summary>
        [DllImport("Kernel32", CharSet = CharSet.Unicode, EntryPoint = "FreeLibrary", ExactSpelling = true, SetLastError = true)]
        private static extern int FreeLibrary
        (
            IntPtr hModule
        );

        #endregion DLL_API

        /// <summary>
        /// 이벤트 잠금
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// Object가 생성 될 때 마다 id값을 생성해서 객체 구분하기 위한 변수
        /// </summary>
        private static int lockID = 0;
        /// <summary>
        /// The lock count
        /// Dll초가화는 1번만 해야 함으로 1번 만 하기 위함
        /// </summary>
        private static int lockCount = 0;
        /// <summary>
        /// Is DLL initialize
        /// 생성된 객체들이 1번만 dll초가화 하기 위함
        /// </summary>
        private static bool is_dll_init = false;

        /// <summary>
        /// Object가 생성 될 때 마다 id값을 생성해서 객체 구분하기 위한 변수
        /// </summary>
        private int m_ID;

        /// <summary>
        /// Native system handle from PlayerCreate, zero when none exists. ConnectionInfo_Set,
        /// Connect, Disconnect, IsConnected, IsPlaying, GetPlayTime and GetPlaySpeed test it before
        /// doing anything else.
        /// </summary>
        private IntPtr m_hSystem = IntPtr.Zero;

        /// <summary>
        /// Viewer handle from ViewerCreate, which may stay zero. In that case the speed calls are
        /// skipped, but ViewAdd in the open methods and ViewRemove in MediaClose still receive the
        /// zero handle.
        /// </summary>
        private IntPtr m_hViewer = IntPtr.Zero;

        /// <summary>
        /// Media source handle written by LiveOpen or Playback_Open. While it is nonzero, both open
        /// methods return success without reopening and the Playback_* controls are allowed to run.
        /// MediaClose resets it.
        /// </summary>
        private IntPtr m_pMediaSource = IntPtr.Zero;

        /// <summary>
        /// Module handle from LoadLibraryW. It stays zero when LoadDLL returns before loading or
        /// the load fails, and the finalizer passes it to FreeLibrary.
        /// </summary>
        private IntPtr _dllFile = IntPtr.Zero;

        /// <summary>
        /// Loads the module and binds exports first, because the global initialize is called
        /// through a delegate that LoadDLL fills; if the module or that export is missing, the call
        /// throws NullReferenceException. The is_dll_init test runs outside the lock, while the ID
        /// and count change inside it. Example: three instances built in turn get IDs 1, 2 and 3
        /// and leave lockCount at 3.
        /// </summary>
        public RtspPlayerProxy()
        {
            this.LoadDLL();
            if (is_dll_init == false)
            {
                is_dll_init = true;
                PlayManagerDLL_Initialize();
            }
            lock (lockObject)
            {
                this.m_ID = ++lockID;
                lockCount++;
            }
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected. The count is held at zero or
        /// above. When it reaches zero, the ID counter resets and the global release runs, so the
        /// next instance starts again at ID 1 and triggers a new global initialize. Example: with
        /// instances 1, 2 and 3 alive, finalizing two leaves lockCount at 1 and no release;
        /// finalizing the third gives 0, the release runs and lockID returns to 0.
        /// </summary>
        ~RtspPlayerProxy()
        {
            lock (lockObject)
            {
                lockCount--;
                if (lockCount < 0)
                {
                    lockCount = 0;
                }
                if (lockCount == 0)
                {
                    lockID = 0;
                    if (is_dll_init)
                    {
                        is_dll_init = false;
                        PlayManagerDLL_Release();
                    }
                }
            }
            // Runs for every instance, after the global release when this instance was the last,
            // and drops the module reference this instance's LoadLibraryW added.
            FreeLibrary(_dllFile);
        }

        /// <summary>
        /// Does nothing: native handles are released only through PlayerDestroy, ViewerDestory and
        /// MediaClose, and the module only by the finalizer, which still runs.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns the sequential ID assigned in the constructor, the same value passed to
        /// PlayManager_Create and PlayManager_ViewCreate.
        /// </summary>
        public int GetID()
        {
            return m_ID;
        }

        /// <summary>
        /// If a system already exists, it returns true without calling native code or replacing the
        /// callback. A zero handle from the native create means failure and leaves m_hSystem zero,
        /// so the call can be repeated.
        /// </summary>
        public bool PlayerCreate(fTypedefEventCallback eventCB, IntPtr pcbUserData)
        {
            if (m_hSystem != IntPtr.Zero)
            {
                return true;
            }
            m_hSystem = PlayManager_Create(m_ID, eventCB, pcbUserData);
            if (m_hSystem == IntPtr.Zero)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// m_hSystem is cleared even when it was already zero, so a second call does nothing.
        /// MediaClose passes m_hSystem to the native close, so it has to run before this clears the
        /// handle.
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
        /// Has no effect until PlayerCreate has succeeded. Strings are handed over as NUL-terminated
        /// UTF-8 bytes, so non-ASCII user names and passwords keep their characters.
        /// </summary>
        public void ConnectionInfo_Set(string address, int port, int httpPort, string userId, string pass, string url, string authScheme = "Basic")
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return;
            }
            // Appending "\0" before encoding places the terminator inside the byte array. A
            // 3-character ASCII string becomes 4 bytes, and each non-ASCII character takes 2 to 4
            // bytes.
            byte[] _address = Encoding.UTF8.GetBytes(address + "\0");
            byte[] _userId = Encoding.UTF8.GetBytes(userId + "\0");
            byte[] _pass = Encoding.UTF8.GetBytes(pass + "\0");
            byte[] _url = Encoding.UTF8.GetBytes(url + "\0");
            byte[] _authScheme = Encoding.UTF8.GetBytes(authScheme + "\0");
            // Passes 4 explicitly for the protocol type, the same value the delegate declares as
            // its default, followed by the encoded auth scheme, which defaults to "Basic" in this
            // method's signature.
            PlayManager_ConnectionInfo_Set(m_hSystem, _address, port, httpPort, _userId, _pass, _url, 4, _authScheme);
        }

        /// <summary>
        /// Without a system handle it reports ERR_NOT_INITIALIZE. Otherwise it calls the native
        /// connect with bForced, bReconnect and isAsync all false and casts the returned int to
        /// XPlayerManagerError, so a code with no named member still comes back as its number.
        /// </summary>
        public XPlayerManagerError Connect()
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }
            return (XPlayerManagerError)PlayManager_Connect(m_hSystem, false, false, false);
        }

        /// <summary>
        /// Unlike Connect, a missing system handle counts as success here. m_hSystem stays set
        /// afterwards, so PlayerDestroy is still needed to release the system.
        /// </summary>
        public XPlayerManagerError Disconnect()
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }
            return (XPlayerManagerError)PlayManager_Disconnect(m_hSystem);
        }

        /// <summary>
        /// Reports only that PlayerCreate has succeeded and PlayerDestroy has not run since. It
        /// does not ask native code, so it stays true after a failed Connect or after Disconnect.
        /// </summary>
        public bool IsConnected()
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires both an open media source and a system handle; after that, any nonzero native
        /// result counts as playing.
        /// </summary>
        public bool IsPlaying()
        {
            if (m_pMediaSource == IntPtr.Zero || m_hSystem == IntPtr.Zero)
            {
                return false;
            }

            if (PlayManager_IsPlaying(m_hSystem) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns ERR_SUCCESS without reopening when any source is already open, live or playback,
        /// so switching modes takes MediaClose first. The viewer speed is reset to 1, so a speed
        /// left by Playback_Play does not carry into live view. m_hSystem is not tested here, so
        /// PlayerCreate must already have succeeded.
        /// </summary>
        public XPlayerManagerError LiveOpen()
        {
            if (m_pMediaSource != IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }

            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, 1);
            }

            // The native call writes the source handle directly into m_pMediaSource through the
            // out argument.
            int nErr = PlayManager_MediaOpenLive(m_hSystem, out m_pMediaSource);
            if (nErr == 0)
            {
                // The viewer is attached only after a native result of 0. ViewAdd's own result is
                // ignored, and the method returns the open result.
                PlayManager_ViewAdd(m_pMediaSource, m_hViewer);
            }
            return (XPlayerManagerError)nErr;
        }

        /// <summary>
        /// Closing with no source open returns ERR_SUCCESS and does nothing. Otherwise the native
        /// close runs first and the viewer is detached second. m_pMediaSource is cleared whatever
        /// the close returned, so a later open can proceed. Only the close result is returned.
        /// </summary>
        public XPlayerManagerError MediaClose()
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }

            int nErr = PlayManager_MediaClose(m_hSystem, m_pMediaSource);
            PlayManager_ViewRemove(m_pMediaSource, m_hViewer);
            m_pMediaSource = IntPtr.Zero;
            return (XPlayerManagerError)nErr;
        }

        /// <summary>
        /// Follows the same pattern as LiveOpen: it returns ERR_SUCCESS unchanged when a source is
        /// open, resets the viewer speed to 1 and attaches the viewer only on a native result of 0.
        /// </summary>
        public XPlayerManagerError Playback_Open(DateTime dtPlay)
        {
            if (m_pMediaSource != IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_SUCCESS;
            }

            // ToUniversalTime treats a Local or Unspecified value as local time and leaves a Utc
            // value unchanged. Subtraction ignores Kind, so diff is UTC time past the epoch.
            // Example: a UTC value 90.7 seconds past the epoch gives TotalSeconds 90.7, and the
            // int cast truncates it to 90. On a machine at UTC+9, a local value 9 hours and 90
            // seconds past the epoch also gives 90.
            DateTime dt1970 = new DateTime(1970, 1, 1);
            TimeSpan diff = dtPlay.ToUniversalTime() - dt1970;
            int nUTC = (int)diff.TotalSeconds;

            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, 1);
            }

            int nErr = PlayManager_MediaOpenPlayback(m_hSystem, nUTC, -1, out m_pMediaSource);
            if (nErr == 0)
            {
                PlayManager_ViewAdd(m_pMediaSource, m_hViewer);
            }
            return (XPlayerManagerError)nErr;
        }

        /// <summary>
        /// Tests only m_pMediaSource; the native pause is given the system handle.
        /// </summary>
        public XPlayerManagerError Playback_Pause()
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            return (XPlayerManagerError)PlayManager_MediaPause(m_hSystem);
        }

        /// <summary>
        /// The integer speed is applied to the viewer and also passed to the media as a double. The
        /// time is converted to UTC, then counted in whole seconds since 1970.
        /// </summary>
        public XPlayerManagerError Playback_Play(DateTime dtPlay, Int32 nSpeed)
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            DateTime dt1970 = new DateTime(1970, 1, 1);
            TimeSpan diff = dtPlay.ToUniversalTime() - dt1970;
            int nUTC = (int)diff.TotalSeconds;

            // Without a viewer the view step is skipped, but the media call runs either way. For
            // example, nSpeed 2 reaches both as 2.0.
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_View_PlaySpeed_Set(m_hViewer, nSpeed);
            }
            return (XPlayerManagerError)PlayManager_MediaPlay(m_hSystem, nSpeed, nUTC);
        }

        /// <summary>
        /// The time is converted to UTC, then counted in whole seconds since 1970.
        /// </summary>
        public XPlayerManagerError Playback_Seek(DateTime dtPlay)
        {
            // Leaves the viewer speed untouched, unlike Playback_Play, and only calls the native
            // seek with the converted time.
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            DateTime dt1970 = new DateTime(1970, 1, 1);
            TimeSpan diff = dtPlay.ToUniversalTime() - dt1970;
            int nUTC = (int)diff.TotalSeconds;
            return (XPlayerManagerError)PlayManager_MediaSeek(m_hSystem, nUTC);
        }

        /// <summary>
        /// Always fast-plays forward; the time, converted to UTC, in seconds since 1970 is passed
        /// as the time argument.
        /// </summary>
        public XPlayerManagerError Playback_FastPlay(DateTime dtPlay)
        {
            // Unlike Playback_Play, it sets no viewer speed and passes no speed value; bForward is
            // fixed at true.
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            DateTime dt1970 = new DateTime(1970, 1, 1);
            TimeSpan diff = dtPlay.ToUniversalTime() - dt1970;
            int nUTC = (int)diff.TotalSeconds;
            return (XPlayerManagerError)PlayManager_MediaFastPlay(m_hSystem, true, nUTC);
        }

        /// <summary>
        /// Requires an open source and passes 0 for both nDelta and tPos.
        /// </summary>
        public XPlayerManagerError Playback_NextFrame()
        {
            if (m_pMediaSource == IntPtr.Zero)
            {
                return XPlayerManagerError.ERR_NOT_INITIALIZE;
            }

            return (XPlayerManagerError)PlayManager_MediaFrameAdvance(m_hSystem, 0, 0);
        }

        /// <summary>
        /// Passes m_ID as the view ID. The viewer joins a media source only inside LiveOpen or
        /// Playback_Open, so a viewer created after a source is open stays unattached until
        /// MediaClose and a new open. eventCB must stay referenced, just as in PlayerCreate.
        /// </summary>
        public bool ViewerCreate(IntPtr hDrawWnd, IntPtr hTopWnd, fTypedefViewerEventCallback eventCB, IntPtr pcbUserData)
        {
            m_hViewer = PlayManager_ViewCreate(m_ID, hDrawWnd, hTopWnd, eventCB, pcbUserData);
            if (m_hViewer == IntPtr.Zero)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Detaches the viewer with a zero media source handle before destroying it, then clears
        /// m_hViewer so that repeated calls do nothing. The results of both native calls are
        /// ignored.
        /// </summary>
        public void ViewerDestory()
        {
            if (m_hViewer != IntPtr.Zero)
            {
                PlayManager_ViewRemove(IntPtr.Zero, m_hViewer);
                PlayManager_ViewDestory(m_hViewer);
            }
            m_hViewer = IntPtr.Zero;

        }

        /// <summary>
        /// Returns null when there is no system handle or when the native value is 0.
        /// </summary>
        public DateTime? GetPlayTime()
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return null;
            }

            int nTime = PlayManager_Media_GetPlayTime(m_hSystem);
            if (nTime == 0) return null;

            // The native value is whole UTC seconds since 1970. dt has Unspecified kind, which
            // ToLocalTime treats as UTC. Example: 3600 gives one hour past the epoch in UTC, shown
            // as 10:00 on a machine at UTC+9.
            DateTime dt = new DateTime(1970, 1, 1);
            dt = dt.AddSeconds(nTime);

            return dt.ToLocalTime();
        }

        /// <summary>
        /// Returns 0 when there is no system handle; otherwise it returns the native int unchanged,
        /// an integer, unlike the double speed passed to the viewer.
        /// </summary>
        public int GetPlaySpeed()
        {
            if (m_hSystem == IntPtr.Zero)
            {
                return 0;
            }

            return PlayManager_Media_GetPlaySpeed(m_hSystem);
        }

        /// <summary>
        /// Loads PlayManagerDll.dll by full path from the directory of the executing assembly, so
        /// the normal DLL search order is not used to find it. If the directory is null or the load
        /// fails, it returns with _dllFile zero and no delegate bound. Each export is then resolved
        /// in its own block: a missing name is traced and its field stays null, while the remaining
        /// exports are still bound, so only the wrappers whose export is absent fail.
        /// </summary>
        public void LoadDLL()
        {
            var fi = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string path = fi.DirectoryName;

            if (path == null)
                return;

            string _dllpath = path + "\\PlayManagerDll.dll";
            // Trace.WriteLine(message, category) writes the category first, so this line prints
            // the path followed by ": LoadDLL()".
            Trace.WriteLine("LoadDLL()", _dllpath);

            _dllFile = LoadLibraryW(_dllpath);
            if (_dllFile == IntPtr.Zero)
            {
                Trace.WriteLine("LoadLibrary() Fail", _dllpath);
                return;
            }
            Trace.WriteLine("LoadLibrary() success", _dllpath);

            {
                // Called by the constructor for the first instance, or for the first one built
                // after all earlier instances were finalized.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManagerDLL_Initialize");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManagerDLL_Initialize");
                }
                else
                {
                    PlayManagerDLL_Initialize =
                           (DelegatePlayManagerDLL_Initialize)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManagerDLL_Initialize));
                }
            }

            {
                // Called by the finalizer of the last live instance.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManagerDLL_Release");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManagerDLL_Release");
                }
                else
                {
                    PlayManagerDLL_Release =
                           (DelegatePlayManagerDLL_Release)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManagerDLL_Release));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManagerDLL_TimeOut_Set");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManagerDLL_TimeOut_Set");
                }
                else
                {
                    PlayManagerDLL_TimeOut_Set =
                           (DelegatePlayManagerDLL_TimeOut_Set)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManagerDLL_TimeOut_Set));
                }
            }

            {
                // PlayerCreate calls this without a null test, so if the export is missing,
                // PlayerCreate throws NullReferenceException once it gets past its existing-handle
                // check.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_Create");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_Create");
                }
                else
                {
                    PlayManager_Create =
                           (DelegatePlayManager_Create)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_Create));
                }
            }

            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_Release");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_Release");
                }
                else
                {
                    PlayManager_Release =
                           (DelegatePlayManager_Release)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_Release));
                }
            }

            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_ConnectionInfo_Set");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_ConnectionInfo_Set");
                }
                else
                {
                    PlayManager_ConnectionInfo_Set =
                           (DelegatePlayManager_ConnectionInfo_Set)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_ConnectionInfo_Set));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_Connect");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_Connect");
                }
                else
                {
                    PlayManager_Connect =
                           (DelegatePlayManager_Connect)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_Connect));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_Disconnect");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_Disconnect");
                }
                else
                {
                    PlayManager_Disconnect =
                           (DelegatePlayManager_Disconnect)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_Disconnect));
                }
            }

            {
                // Bound for LiveOpen and Playback_Open, which attach the viewer through it after a
                // successful open.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_ViewAdd");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_ViewAdd");
                }
                else
                {
                    PlayManager_ViewAdd =
                           (DelegatePlayManager_ViewAdd)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_ViewAdd));
                }
            }
            {
                // Called by MediaClose with the open source and by ViewerDestory with a zero
                // source.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_ViewRemove");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_ViewRemove");
                }
                else
                {
                    PlayManager_ViewRemove =
                           (DelegatePlayManager_ViewRemove)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_ViewRemove));
                }
            }

            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaOpenLive");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaOpenLive");
                }
                else
                {
                    PlayManager_MediaOpenLive =
                           (DelegatePlayManager_MediaOpenLive)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaOpenLive));
                }
            }

            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaClose");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaClose");
                }
                else
                {
                    PlayManager_MediaClose =
                           (DelegatePlayManager_MediaClose)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaClose));
                }
            }

            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaOpenPlayback");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaOpenPlayback");
                }
                else
                {
                    PlayManager_MediaOpenPlayback =
                           (DelegatePlayManager_MediaOpenPlayback)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaOpenPlayback));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaPlay");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaPlay");
                }
                else
                {
                    PlayManager_MediaPlay =
                           (DelegatePlayManager_MediaPlay)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaPlay));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaPause");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaPause");
                }
                else
                {
                    PlayManager_MediaPause =
                           (DelegatePlayManager_MediaPause)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaPause));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaFastPlay");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaFastPlay");
                }
                else
                {
                    PlayManager_MediaFastPlay =
                           (DelegatePlayManager_MediaFastPlay)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaFastPlay));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaSeek");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaSeek");
                }
                else
                {
                    PlayManager_MediaSeek =
                           (DelegatePlayManager_MediaSeek)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaSeek));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_MediaFrameAdvance");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_MediaFrameAdvance");
                }
                else
                {
                    PlayManager_MediaFrameAdvance =
                           (DelegatePlayManager_MediaFrameAdvance)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_MediaFrameAdvance));
                }
            }

            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_ViewCreate");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_ViewCreate");
                }
                else
                {
                    PlayManager_ViewCreate =
                           (DelegatePlayManager_ViewCreate)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_ViewCreate));
                }
            }

            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_ViewDestory");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_ViewDestory");
                }
                else
                {
                    PlayManager_ViewDestory =
                           (DelegatePlayManager_ViewDestory)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_ViewDestory));
                }
            }
            {
                // The view speed setter used by LiveOpen, Playback_Open and Playback_Play.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_View_PlaySpeed_Set");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_View_PlaySpeed_Set");
                }
                else
                {
                    PlayManager_View_PlaySpeed_Set =
                           (DelegatePlayManager_View_PlaySpeed_Set)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_View_PlaySpeed_Set));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_View_PlaySpeed_Get");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_View_PlaySpeed_Get");
                }
                else
                {
                    PlayManager_View_PlaySpeed_Get =
                           (DelegatePlayManager_View_PlaySpeed_Get)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_View_PlaySpeed_Get));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_Media_GetPlaySpeed");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_Media_GetPlaySpeed");
                }
                else
                {
                    PlayManager_Media_GetPlaySpeed =
                           (DelegatePlayManager_Media_GetPlaySpeed)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_Media_GetPlaySpeed));
                }
            }
            {
                // GetPlayTime depends on this export, and a 0 from it becomes null there.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_Media_GetPlayTime");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_Media_GetPlayTime");
                }
                else
                {
                    PlayManager_Media_GetPlayTime =
                           (DelegatePlayManager_Media_GetPlayTime)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_Media_GetPlayTime));
                }
            }
            {
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_View_GetTime");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_View_GetTime");
                }
                else
                {
                    PlayManager_View_GetTime =
                           (DelegatePlayManager_View_GetTime)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_View_GetTime));
                }
            }

            {
                // IsPlaying calls this only after confirming that both a media source and a system
                // handle exist.
                IntPtr dllFunc = GetProcAddress(_dllFile, "PlayManager_IsPlaying");
                if (dllFunc == IntPtr.Zero)
                {
                    Trace.WriteLine("GetProcAddress() Fail", "PlayManager_IsPlaying");
                }
                else
                {
                    PlayManager_IsPlaying =
                           (DelegatePlayManager_IsPlaying)
                           Marshal.GetDelegateForFunctionPointer(
                               dllFunc, typeof(DelegatePlayManager_IsPlaying));
                }
            }

        }
    }
}

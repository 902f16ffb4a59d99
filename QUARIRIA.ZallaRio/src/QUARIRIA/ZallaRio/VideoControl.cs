/*
 * Shows live or recorded camera video from an RTSP player inside a COM-visible WinForms user
 * control, and exports recorded clips to disk. Load creates the viewer once. PlayLive or
 * PlayRecorded then read host, channel and credentials from the object set through Camera, probe
 * the server version with CheckVersion to pick Basic or Bearer authentication, and drive the
 * shared rtspPlayer through create, connect and open. Size and resolution changes go through
 * RefreshScreen, which reads the image size after a delay and letterboxes pictureBox_Video in
 * UpdateFrameSize. ExportVideo starts doExportThread on its own thread, which downloads an .mkv
 * over HTTPS and reports through the Export* properties. Camera must be set and Load must have run
 * before playback, and PlayerDestroy tears the player down from Dispose, IDisposable.Dispose and
 * the finalizer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using LicenseWebAPI;
using LicenseWebAPI.Local;
using RtspPlayer;
using SymCamera;
using SymConfig;
using SymVideo;
using WaveVMSApi;

namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// The attributes register the class for COM under a fixed GUID and ProgId;
    /// ClassInterfaceType.None means COM callers reach it only through the interfaces it
    /// implements, not through a generated class interface.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("3B15A036-7264-461B-BC8D-F328F43B9B86")]
    [ProgId("QUARIRIA.ZallaRio.VideoControl")]
    public class VideoControl : UserControl, ICustomQueryInterface, IDisposable, IVideo, IVideoState,
        IVideoPlayback, IVideoFrameControl, IRecordedVideo, ITimelineIntegration, IExportVideo, IAudio,
        ITagVideoControl, IStreamingMediaForRecordingURL, IStreamingMediaURL
    {
        /// <summary>
        /// Builds the designer layout, then reads the license state once; _LicenseExpired only
        /// chooses which license text is shown and gates no playback method.
        /// </summary>
        public VideoControl() {
            DebugLog("Constructor");

            this.InitializeComponent();
            this._LicenseExpired = LicenseClientFile.GetInstance().IsExpired();
            // Player creation waits for Load because ViewerCreate needs the window handles of the
            // control and the picture box.
            this.Load += VideoControl_Load;
            // Overrides the designer's Control background, so the bars left around a letterboxed
            // picture box are black.
            this.BackColor = Color.Black;
            label_Message.ForeColor = Color.Red;
            label_Message.Visible = true;
            // PlayLive and Playback clear this text with MessageShow("") once the stream opens,
            // and MessageShow also hides the label.
            label_Message.Text = "Connecting....";
            // Overrides the designer's red text and transparent background of the license label.
            label_License_Message.ForeColor = Color.White;
            label_License_Message.BackColor = Color.Black;
            if (_LicenseExpired)
            {
                LicenseMessageShow(Resources.VideoControl_License_Expired);
            }
            else {
                // An empty string hides the license label, because LicenseMessageShow treats empty
                // or whitespace text as hide.
                LicenseMessageShow("");
            }

            // Because both handlers are attached after InitializeComponent, the designer's size
            // assignments never reach them.
            this.SizeChanged += VideoControl_SizeChanged;
            this.pictureBox_Video.SizeChanged += PictureBox_Video_SizeChanged;
            
        }

        /// <summary>
        /// Keeps the native render area following the picture box each time UpdateFrameSize moves
        /// or resizes it; it does nothing until Load has created rtspPlayer.
        /// </summary>
        private void PictureBox_Video_SizeChanged(object sender, EventArgs e)
        {
            if (this.rtspPlayer != null)
            {
                this.rtspPlayer.SetWindowRect(0, 0, this.pictureBox_Video.Width, this.pictureBox_Video.Bottom);
            }
        }

        /// <summary>
        /// Re-fits the video through RefreshScreen, which acts after its delay, and re-centres the
        /// license label at half the control height. Example: a 421x320 control gives the label
        /// height 160 at y = (320-160)/2 = 80.
        /// </summary>
        private void VideoControl_SizeChanged(object sender, EventArgs e)
        {
            RefreshScreen();

            Size s = this.Size;
            // Only the height is recomputed; the width follows the control through the label's
            // left and right anchors.
            Size ls = this.label_License_Message.Size;
            ls.Height = s.Height / 2;
            Point p = new Point(0, (s.Height - ls.Height) / 2);
            this.label_License_Message.Location = p;
            this.label_License_Message.Size = ls;
        }

        /// <summary>
        /// Full teardown in order: close media, disconnect, destroy viewer and player, then
        /// dispose. Calling it again does nothing, because the field is already null after the
        /// first call.
        /// </summary>
        private void PlayerDestroy()
        {
            if (this.rtspPlayer != null)
            {
                this.rtspPlayer.MediaClose();
                this.rtspPlayer.Disconnect();
                this.rtspPlayer.ViewerDestory();
                this.rtspPlayer.PlayerDestroy();
                this.rtspPlayer.Dispose();
            }
            // A null field makes IsVideoInitialised return false and makes IsAudio, IsMuted,
            // ListenToAudio and MuteAudio skip the player.
            this.rtspPlayer = null;
        }

        /// <summary>
        /// The finalizer runs PlayerDestroy on the finalizer thread when the control was not
        /// disposed.
        /// </summary>
        ~VideoControl()
        {
            DebugLog("Deconstructor enter");

            this.PlayerDestroy();
            DebugLog("Deconstructor leave");
        }


        protected override void DestroyHandle()
        {
            base.DestroyHandle();
        }

        #region IDispose 인터페이스

        /// <summary>
        /// Explicit implementation: a caller disposing through the IDisposable interface reaches
        /// only PlayerDestroy and not Dispose(bool), so the child controls and the window handle
        /// are not released by this path.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.DebugLog("IDisposable.Dispose enter");

            this.PlayerDestroy();
            this.DebugLog("IDisposable.Dispose leave");
        }

        #endregion IDispose 인터페이스
        #region ICustomQueryInterface 인터페이스

        /// <summary>
        /// ppv must be set before any return. Failed refuses IConnectionPointContainer, so COM
        /// clients find no event connection points; NotHandled lets the CLR answer every other
        /// interface in its default way.
        /// </summary>
        CustomQueryInterfaceResult ICustomQueryInterface.GetInterface(ref Guid iid, out IntPtr ppv)
        {
            ppv = IntPtr.Zero;
            if (iid == ActiveX.IID_IConnectionPointContainer)
            {
                return CustomQueryInterfaceResult.Failed;
            }
            return CustomQueryInterfaceResult.NotHandled;
        }

        #endregion ICustomQueryInterface 인터페이스

        /// <summary>
        /// firstime is cleared even when ViewerCreate fails, so the viewer is created at most once
        /// per control and a later Load does not retry it.
        /// </summary>
        private void VideoControl_Load(object sender, EventArgs e)
        {
            if (firstime == true)
            {
                this.rtspPlayer = new RtspPlayerCS();
                fTypedefViewerEventCallback pViewerCallback = new fTypedefViewerEventCallback(DoViewerEventCallback);

                if (this.rtspPlayer.ViewerCreate(this.pictureBox_Video.Handle,
                                        this.pictureBox_Video.Handle,
                                        pViewerCallback,
                                        this.Handle) == false)
                {
                    MessageShow("Viewer creation failed");
                    DebugLog("Rtsp Player: ViewerCreate failed");
                }
                else
                {
                    // The resolution event is subscribed only after a successful ViewerCreate, so
                    // only a working viewer triggers DoFrameResolutionChange.
                    this.rtspPlayer.FrameResolutionChange += DoFrameResolutionChange;
                }

            }
            firstime = false;
        }


        /// <summary>
        /// Video size에 변화가 되면 frame 읽은 변수들을 초기화 해준다.
        /// </summary>
        void DoFrameResolutionChange(object sender, FrameResolutionChangeEventArgs args)
        {
            // Runs on each new stream resolution: RefreshScreen re-reads the image size after its
            // delay and re-fits the picture box, and fistframeget is set back to true.
            this.DebugLog(string.Format("View[{0}]: Width={1} Height={2} Change", args.ViewID, args.Width, args.Height));

            this.RefreshScreen();
            fistframeget = true;
        }

        /// <summary>
        /// Fits pictureBox_Video inside the control, centred and letterboxed, from the image size
        /// stored by RefreshScreen. With aspect ratio kept and a known size the image ratio decides
        /// the shape; otherwise the ratio of the control minus a 1-pixel border is used, which
        /// fills the control.
        /// </summary>
        private void UpdateFrameSize()
        {
            float imageWidth  = 0f;
            float imageHeight = 0f;
            imageWidth  = (float)m_nImageWidth;
            imageHeight = (float)m_nImageHeight;

            float AspectRatioWidth  = 1f;
            float AspectRatioHeight = 1f;

            Size size = this.Size;

            int hOffset = 1;
            int vOffset = 1;

            // Example: a 1920x1080 image gives AspectRatioWidth 1.778 and AspectRatioHeight
            // 0.5625.
            if ((this.m_nImageHeight > 0) && (this.m_nImageWidth > 0) && (this.m_bAspectRatio == true))
            {
                // Resize & keep aspect ratio
                AspectRatioWidth  = imageWidth / imageHeight;
                AspectRatioHeight = imageHeight / imageWidth;
            }
            else
            {
                // Ohterwise
                imageWidth        = (float)(size.Width - (hOffset * 2));
                // Stretch mode or unknown image size: the inset client area sets the ratio, so a
                // 421x320 control gives 419/318 ≈ 1.318 and the box fills it.
                imageHeight       = (float)(size.Height - (vOffset * 2));
                AspectRatioWidth  = imageWidth / imageHeight;
                AspectRatioHeight = imageHeight / imageWidth;
            }

            float fDesktopWidth  = 0f;
            float fDesktopHeight = 0f;

            fDesktopWidth  = (float)size.Width;
            fDesktopHeight = (float)size.Height;

            float fDesktopRatioWidth   = fDesktopWidth / fDesktopHeight;

            float pictureWidth  = 0f;
            float pictureHeight = 0f;

            // Image relatively wider than the control: fill the width and derive the height.
            // Example: a 421x320 control has ratio 1.316, so a 1.778 image gets width 419 and
            // height 419 × 0.5625 ≈ 235.7.
            if (AspectRatioWidth >= fDesktopRatioWidth)
            {
                pictureWidth  = (float)(size.Width - (hOffset * 2));
                pictureHeight = (float)(pictureWidth * AspectRatioHeight);
            }
            else
            {
                // Image relatively narrower: fill the height and derive the width. Example: a 4:3
                // image in an 800x400 control gets height 398 and width 398 × 1.333 ≈ 530.7.
                pictureHeight = (float)(size.Height - (vOffset * 2));
                pictureWidth  = (float)(pictureHeight * AspectRatioWidth);
            }

            Point point = new Point();
            // Centres the box. Continuing the 421x320 example with a 419x235.7 picture: X =
            // (421-419)/2 = 1 and Y = (320-235.7)/2 ≈ 42.
            point.X = (int)(((float)size.Width - pictureWidth) / 2);
            point.Y = (int)(((float)size.Height - pictureHeight) / 2);

            this.pictureBox_Video.Location = point;
            // Truncation to int can leave the box up to a pixel short; a changed size fires
            // PictureBox_Video_SizeChanged, which moves the native render area to match.
            this.pictureBox_Video.Size = new Size((int)pictureWidth, (int)pictureHeight);
        }

        /// <summary>
        /// Empty or whitespace text hides the status label and any other text shows it. Visible is
        /// set on the calling thread, and only the Text assignment goes through Invoke when the
        /// caller is off the UI thread.
        /// </summary>
        void MessageShow(String txt)
        {
            if (string.IsNullOrWhiteSpace(txt)) {
                this.label_Message.Visible = false;
            } else {
                this.label_Message.Visible = true;
            }

            // Invoke blocks the caller until the UI thread has set the text.
            if (this.label_Message.InvokeRequired)
            {
                this.label_Message.Invoke((MethodInvoker)delegate
                {
                    this.label_Message.Text = txt;
                });
            }
            else
            {
                this.label_Message.Text = txt;
            }

        }

        /// <summary>
        /// Uses the same show and hide rule as MessageShow, and also re-centres the label at half
        /// the control height just as VideoControl_SizeChanged does, so the position is right
        /// before any resize.
        /// </summary>
        void LicenseMessageShow(String txt)
        {
            if (string.IsNullOrWhiteSpace(txt)) {
                this.label_License_Message.Visible = false;
            }
            else {
                this.label_License_Message.Visible = true;
            }

            if (this.label_License_Message.InvokeRequired)
            {
                this.label_License_Message.Invoke((MethodInvoker)delegate
                {
                    Size s = this.Size;
                    Size ls = this.label_License_Message.Size;
                    ls.Height = s.Height / 2;
                    Point p = new Point(0, (s.Height - ls.Height) / 2);
                    this.label_License_Message.Location = p;
                    this.label_License_Message.Text = txt;
                    this.label_License_Message.Size = ls;
                });
            }
            else
            {
                Size s = this.Size;
                Size ls = this.label_License_Message.Size;
                ls.Height = s.Height / 2;
                Point p = new Point(0, (s.Height - ls.Height) / 2);
                this.label_License_Message.Location = p;
                this.label_License_Message.Text = txt;
                this.label_License_Message.Size = ls;
            }

        }

        /// <summary>
        /// Each trace line carries the player ID, 0 before Load or after teardown and right-aligned
        /// in two characters as in [ 0], and the control's hash code as 8 hex digits, so output
        /// from several controls on one form can be told apart.
        /// </summary>
        void DebugLog(String txt)
        {

            System.Diagnostics.Trace.WriteLine(string.Format("[VIDEO][{0,2}][{1}]{2}",
                this.rtspPlayer == null ? 0 : this.rtspPlayer.GetID(),
                this.GetHashCode().ToString("X8"),
                txt));

        }

        /// <summary>
        /// 로그 출력용 URL (비밀번호 제거)
        /// </summary>
        static String UrlForLog(String url)
        {
            // A string that is not an absolute URI comes back unchanged, credentials included.
            // Otherwise only the password is blanked, and the user name, host, path and query
            // stay.
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) == false)
            {
                return url;
            }
            UriBuilder ub = new UriBuilder(uri);
            ub.Password = "";
            return ub.ToString();
        }

        #region IStreamingMediaForRecordingURL/IStreamingMediaURL

        /// <summary>
        /// Builds an rtsp URL for recorded video from the camera address, the channel after
        /// TrimBrackets and _startTime in sortable "s" format as pos, then adds user name and
        /// password through UriBuilder. Returns an empty string with no camera. The camera must
        /// implement IIPConnectionSettings and IVideoChannelProvider, because both casts are used
        /// without a null check.
        /// </summary>
        public String StreamingMediaForRecordingURL()
        {

            if (m_camera == null)
            {
                return "";
            }
            IIPConnectionSettings cam = m_camera as IIPConnectionSettings;

            String videochannel = ((m_camera as IVideoChannelProvider).VideoChannel).TrimBrackets();


            string url = string.Format("rtsp://{0}/{1}?pos={2}&stream=1",
                                        cam.IPAddress,
                                        videochannel,
                                        this._startTime.ToString("s"));
            // UriBuilder puts the credentials into the user-info part, so the returned string
            // holds the password in plain text; the callers here pass it through UrlForLog before
            // tracing.
            UriBuilder ub = new UriBuilder(url);
            ub.UserName = cam.Username;
            ub.Password = cam.Password;

            return ub.ToString();
        }

        /// <summary>
        /// Same construction as StreamingMediaForRecordingURL but with no pos or stream query;
        /// PlayLive and Playback only trace it, and they connect using separate host, port and path
        /// values.
        /// </summary>
        public String StreamingMediaURL()
        {

            if (m_camera == null)
            {
                return "";
            }
            IIPConnectionSettings cam = m_camera as IIPConnectionSettings;

            String videochannel = ((m_camera as IVideoChannelProvider).VideoChannel).TrimBrackets();


            string url = string.Format("rtsp://{0}/{1}",
                                        cam.IPAddress,
                                        videochannel);
            UriBuilder ub = new UriBuilder(url);
            ub.UserName = cam.Username;
            ub.Password = cam.Password;

            return ub.ToString();
        }

        #endregion IStreamingMediaForRecordingURL/IStreamingMediaURL

        #region IVideo 인터페이스

        /// <summary>
        /// Set once in the constructor from LicenseClientFile and never refreshed.
        /// </summary>
        private Boolean _LicenseExpired;

        /// <summary>
        /// View Control 의 AspectRatio 설정
        /// </summary>
        /// 
        public AspectRatioEnum AspectRatio
        {
            // Write-only property: ASPECT_STRETCH turns letterboxing off and every other value
            // keeps the image ratio; the new layout appears only after RefreshScreen's delay.
            set
            {
                if (value == AspectRatioEnum.ASPECT_STRETCH)
                {
                    m_bAspectRatio = false;
                }
                else {
                    m_bAspectRatio = true;
                }

                this.DebugLog(string.Format("AspectRatio Set:{0}", value));
                this.RefreshScreen();
            }
        }


        /// <summary>
        /// Wave 에 Display 하기위해 Video 사이즈 정보 변경
        /// </summary>
        private async void RefreshScreen()
        {
            // Returns at once, because the task is not awaited. After 500 ms it reads the current
            // image size from the player, or 0x0 with no player, which makes UpdateFrameSize fall
            // back to the control ratio, and then re-fits the box.
            Task.Run(async () => {

                await Task.Delay(500);
                // The delay resumes on a pool thread, so the size fields and the layout are
                // updated inside Invoke on the UI thread whenever the box's handle requires it.
                if (this.pictureBox_Video.InvokeRequired)
                {

                    this.pictureBox_Video.Invoke((MethodInvoker)delegate
                    {
                        if (this.rtspPlayer != null)
                        {
                            // GetImageSize writes through ref straight into the fields, replacing
                            // the last known size.
                            this.rtspPlayer.GetImageSize(ref this.m_nImageWidth, ref this.m_nImageHeight);

                        }
                        else {
                            this.m_nImageWidth = 0;
                            this.m_nImageHeight = 0;
                        }

                        this.UpdateFrameSize();
                    });
                }
                else
                {

                    if (this.rtspPlayer != null)
                    {
                        this.rtspPlayer.GetImageSize(ref this.m_nImageWidth, ref this.m_nImageHeight);

                    }
                    else {
                        this.m_nImageWidth = 0;
                        this.m_nImageHeight = 0;
                    }

                    this.UpdateFrameSize();
                }
            });
        }

        /// <summary>
        /// Object handed over by the host; it is cast to IIPConnectionSettings and to channel
        /// interfaces wherever a host, credentials or a channel are needed.
        /// </summary>
        private Object m_camera;

        /// <summary>
        /// VMS Camera object 설정
        /// </summary>
        public object Camera
        {
            get
            {
                return m_camera;
            }
            // Setting only stores the object; nothing reconnects until PlayLive or PlayRecorded is
            // called.
            set
            {
                this.DebugLog("Camera Set camnull=" + (value == null).ToString());
                m_camera = value;
            }

        }

        #endregion IVideo 인터페이스

        #region IVideoState 인터페이서

        /// <summary>
        /// Position stored by AdjustTimeFrame while the player is not connected; the next
        /// PlayRecorded starts there instead of at its own start argument, then clears it.
        /// </summary>
        private DateTime? _AdjTime;

        /// <summary>
        /// Local-time start of the recorded range; it also supplies the pos query of
        /// StreamingMediaForRecordingURL.
        /// </summary>
        System.DateTime _startTime = DateTime.Now;

        /// <summary>
        /// Local-time end of the recorded range, set by PlayRecorded.
        /// </summary>
        System.DateTime _endTime = DateTime.Now;


        /// <summary>
        /// Set false when PlayLive or Playback starts and true on each resolution change.
        /// </summary>
        Boolean fistframeget = false;

        /// <summary>
        /// 비디오 스트림의 현재 프레임에 대한 역사적 시간을 반환
        /// </summary>
        public DateTime GetFrameTime()
        {
            // Uses the player's play time, or the current local time when there is no player or it
            // reports none, and caches the result in _playTime, which Resume and the speed calls
            // hand back to the player.
            DateTime? _dt = null;
            if (this.rtspPlayer != null)
            {
                _dt = rtspPlayer.GetPlayTime();
            }

            if (_dt.HasValue == false)
            {
                _dt = DateTime.Now;
             
            }

            _playTime = _dt.Value;
            return _playTime;
        }

        /// <summary>
        /// 비디오 플레이어가 생성되었는지를 반환한다.
        /// </summary>
        public Boolean IsVideoInitialised()
        {
            // True from the first Load until PlayerDestroy clears the field.
            if (this.rtspPlayer != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 비디오 스트림을 일시 중지
        /// </summary>
        public void Pause()
        {
            // Requires the player that Load creates; the call is made without a null check.
            DebugLog("Pause");
            this.rtspPlayer.Playback_Pause() ;
        }

        /// <summary>
        /// 정지한 비디오 스트림 다시 시작
        /// </summary>
        public void Resume() 
        {
            // Resumes from _playTime, the position last cached by GetFrameTime or set by Playback,
            // only when the player reports it is not playing; otherwise it only traces.
            if (this.rtspPlayer.IsPlaying() == false)
            {
                DebugLog("Resume");

                XPlayerManagerError eRet = this.rtspPlayer.Resume(this._playTime);
                DebugLog(string.Format("Resume ERR:{0}", eRet.ToString()));
                


            }
            else {
                DebugLog("Resume playing");
            }

        }

        #endregion IVideoState 인터페이서

        #region IVideoPlayback 인터페이스

        // live video
        public void PlayLive()
        {
            // Order: check camera and player, probe the version, get a session for Bearer, split
            // host and port, then PlayerCreate, ConnectionInfo_Set, Connect and LiveOpen. Each
            // failure ends the call with its reason in the status label.
            fistframeget = false;
            if (m_camera == null || this.rtspPlayer == null)
            {
                DebugLog("PlayLive camnull=" + (m_camera == null).ToString());
                MessageShow("The camera is not set");
                return;
            }

            // The camera must also implement SymCamera.IStreamingMediaURL, although the connection
            // below uses only IIPConnectionSettings and IVideoChannelProvider.
            if (m_camera is SymCamera.IStreamingMediaURL == false)
            {
                MessageShow("streamUrl is null");
                DebugLog("PlayLive streamUrl is null");
                return;
            }

            DebugLog(UrlForLog(this.StreamingMediaURL()));


            IIPConnectionSettings cam = m_camera as IIPConnectionSettings;
            IVideoChannelProvider channelName = m_camera as IVideoChannelProvider;

            string username = cam.Username;
            string password = cam.Password;
            string chName = channelName.VideoChannel.TrimBrackets();

            // CheckVersion writes authType and statisticsReportLastVersion as shared fields; an
            // empty version means the server could not be read, and it is reported as
            // ERR_NOT_CONNECT.
            CheckVersion(cam);
            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion)) {
                MessageShow(string.Format("Connect ERR:{0}", XPlayerManagerError.ERR_NOT_CONNECT.ToString()));
                return;
            }

            // For Bearer a session is created with the stored credentials; the client's
            // authorization parameter then replaces the user name and the password goes out empty.
            if (authType== "Bearer") {
                WaveRESTClient wrc = new WaveRESTClient(cam.IPAddress, username, password, authType, "https");
                wrc.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                CreateSessionResult csr = wrc.GetCreateSessionTokenClient();
                if (csr.Error != 0 || csr.Response == null)
                {
                    MessageShow(string.Format("Connect ERR:{0}", csr.ErrorMessage));
                    return;
                }
                username = wrc.GetAuthorizationParam();
                password = "";
            }

            fTypedefEventCallback pEvent = new fTypedefEventCallback(this.DoEventCallback);

            string ipaddress = "";
            // Port defaults to 443 when the address has none. Example: "host:8443" splits into
            // host and 8443 and a bare host keeps 443; int.Parse throws on a non-numeric port.
            int port = 443;

            string[] addr = cam.IPAddress.Split(':');
            if (addr.Length == 1)
            {
                ipaddress = addr[0];
            }
            else if (addr.Length > 1)
            {
                ipaddress = addr[0];
                port = int.Parse(addr[1]);
            }


            string path = string.Format("/{0}", chName);
            // The same port fills both port arguments of ConnectionInfo_Set, and the path is the
            // channel name with a leading slash.
            if (this.rtspPlayer.PlayerCreate(pEvent, this.Handle))
            {

                this.rtspPlayer.ConnectionInfo_Set(ipaddress,
                                        port,
                                        port,
                                        username,
                                        password ,
                                        path , authType);


                // LiveOpen runs only after a successful Connect, and a clean open clears the
                // status label.
                XPlayerManagerError eRet = this.rtspPlayer.Connect();



                if (eRet == XPlayerManagerError.ERR_NONE)
                {

                    eRet = this.rtspPlayer.LiveOpen();
                    if (eRet == XPlayerManagerError.ERR_NONE)
                    {
                        MessageShow("");
                    }
                    else {
                        MessageShow(string.Format("PlayLive ERR:{0}", eRet.ToString()));
                    }
                    DebugLog(string.Format("PlayLive LiveOpen ERR:{0}", eRet.ToString()));

                }
                else {

                    MessageShow(string.Format("Connect ERR:{0}", eRet.ToString()));
                    DebugLog(string.Format("PlayLive Connect ERR:{0}", eRet.ToString()));
                }
            }
            else {
                MessageShow("Creation failed");
                DebugLog("PlayLive PlayerCreate failed");

            }

        }

        /// <summary>
        /// 현재의 비디오 스트림이 정지 되었는지 확인 반환
        /// </summary>
        public Boolean IsVideoPaused
        {
            // Reports paused whenever the player is not playing, including before anything was
            // opened; it requires the player to exist.
            get {
                return !this.rtspPlayer.IsPlaying();
            }
        }

        /// <summary>
        /// 비디오 재생 속도를 낮춘다.
        /// </summary>
        public void DecreaseSpeed()
        {
            // Ignored while paused; otherwise _playTime goes to the player as the reference
            // position for the slower speed.
            if (this.rtspPlayer.IsPlaying() == false)
            {
                DebugLog(string.Format("DecreaseSpeed() Paused"));
                return;
            }

            XPlayerManagerError eRet = this.rtspPlayer.DecreaseSpeed(this._playTime);
            DebugLog(string.Format("DecreaseSpeed() Play ERR:{0}", eRet.ToString()));
        }

        /// <summary>
        /// 비디오 재생 속도를 높힌다.
        /// </summary>
        public void IncreaseSpeed()
        {
            // Same rule as DecreaseSpeed: ignored while paused, otherwise speeds up from
            // _playTime.
            if (this.rtspPlayer.IsPlaying() == false)
            {
                DebugLog(string.Format("IncreaseSpeed() Paused"));
                return;

            }

            XPlayerManagerError eRet = this.rtspPlayer.IncreaseSpeed(this._playTime);
            DebugLog(string.Format("IncreaseSpeed() Play ERR:{0}", eRet.ToString()));
        }

        /// <summary>
        /// 현재 비디오의 재생 속도 반환
        /// </summary>
        public double PlaybackSpeed
        {
            get
            {
                // Read from the player on every get; it requires the player to exist.
                return this.rtspPlayer.GetPlaySpeed();
            }
        }

        /// <summary>
        /// 프레임 위로/ 아래로 진행 되는 녹화 된 비디오
        /// </summary>
        public void SkipFrame(int frames)
        {
            // Only traces the frame count; the player's position is not changed.
            DebugLog("SkipFame() " + frames.ToString());
        }

        #endregion IVideoPlayback 인터페이스

        #region IRecordedVideo 인터페이스

        /// <summary>
        /// Last known playback position in local time. PlayRecorded, Playback and GetFrameTime set
        /// it, and Resume and the speed calls read it.
        /// </summary>
        System.DateTime _playTime = DateTime.Now;

        /// <summary>
        /// 녹화된 비디오를 시작 시간 부터 종료 시간까지 재생
        /// </summary>
        public void PlayRecorded(DateTime start, DateTime end)
        {
            // A pending AdjustTimeFrame position takes priority over start and is consumed here.
            // ToLocalTime leaves Local-kind values unchanged and treats Unspecified-kind values as
            // UTC.
            _startTime = _AdjTime == null ? start.ToLocalTime() : _AdjTime.Value;
            _AdjTime = null;
            _endTime = end.ToLocalTime();
            _playTime = _startTime;
            DebugLog("PlayRecorded() A: " + this._startTime.ToString("s") + "/" + this._startTime.ToString() +  " => B: " + this._endTime.ToString("s") + "/" + this._endTime.ToString());

            // StopVideo closes, disconnects and destroys the current session before Playback opens
            // the new range.
            StopVideo();
            Playback(_startTime, _endTime);
        }


        /// <summary>
        /// Follows PlayLive's checks, version probe, authentication and host and port steps, but
        /// reads the channel through IVideoChannelDetails. With no connection it creates, connects
        /// and opens recorded video at dtStart; with a connection it only seeks to dtStart.
        /// </summary>
        private void Playback(DateTime dtStart, DateTime dtEnd)
        {
            DebugLog("Playback()");

            if (m_camera == null || this.rtspPlayer == null)
            {
                DebugLog("Playback camnull=" + (m_camera == null).ToString());
                MessageShow("The camera is not set");
                return;
            }

            // _playTime is set before connecting, so Resume and the speed calls have a position
            // even before the player reports one.
            this._playTime = dtStart;
            this.fistframeget = false;

            IIPConnectionSettings cam = m_camera as IIPConnectionSettings;
            IVideoChannelDetails channelName = m_camera as IVideoChannelDetails;

            string username = cam.Username;
            string password = cam.Password;
            string chName = channelName.VideoChannel.TrimBrackets();



            DebugLog(UrlForLog(this.StreamingMediaURL()));

            CheckVersion(cam);
            if (string.IsNullOrWhiteSpace(statisticsReportLastVersion))
            {
                MessageShow(string.Format("Connect ERR:{0}", XPlayerManagerError.ERR_NOT_CONNECT.ToString()));
                return;
            }

            if (authType == "Bearer")
            {
                WaveRESTClient wrc = new WaveRESTClient(cam.IPAddress, username, password, authType, "https");
                wrc.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                CreateSessionResult csr = wrc.GetCreateSessionTokenClient();
                if (csr.Error != 0 || csr.Response == null)
                {
                    MessageShow(string.Format("Connect ERR:{0}", csr.ErrorMessage));
                    return;
                }
                username = wrc.GetAuthorizationParam();
                password = "";
            }

            fTypedefEventCallback pEvent = new fTypedefEventCallback(this.DoEventCallback);

            string ipaddress = "";
            int port = 443;

            string[] addr = cam.IPAddress.Split(':');
            if (addr.Length == 1)
            {
                ipaddress = addr[0];
            }
            else if (addr.Length > 1)
            {
                ipaddress = addr[0];
                port = int.Parse(addr[1]);
            }


            string path = string.Format("/{0}", chName);

            if (this.rtspPlayer.IsConnected() == false)
            {
                if (this.rtspPlayer.PlayerCreate(pEvent, this.Handle))
                {

                    this.rtspPlayer.ConnectionInfo_Set(ipaddress,
                                            port,
                                            port,
                                            username,
                                            password,
                                            path, authType);


                    XPlayerManagerError eRet = this.rtspPlayer.Connect();



                    if (eRet == XPlayerManagerError.ERR_NONE)
                    {

                        eRet = this.rtspPlayer.Playback_Open(dtStart);
                        if (eRet == XPlayerManagerError.ERR_NONE)
                        {
                            // An audio choice made earlier through ListenToAudio is applied again
                            // to the newly opened stream.
                            if (this.isListenToAudio)
                            {
                                this.rtspPlayer.ListenToAudio();
                            }
                            MessageShow("");
                        }
                        else {
                            MessageShow(string.Format("Playback ERR:{0}", eRet.ToString()));
                        }
                        DebugLog(string.Format("Playback ERR:{0}", eRet.ToString()));

                    }
                    else {

                        MessageShow(string.Format("Connect ERR:{0}", eRet.ToString()));
                        DebugLog(string.Format("Playback Connect ERR:{0}", eRet.ToString()));
                    }
                }
                else {
                    MessageShow("Creation failed");
                    DebugLog("Playback PlayerCreate failed");
                }
            }
            else {
                // An already connected player seeks within its open stream instead of
                // reconnecting.
                XPlayerManagerError eRet = this.rtspPlayer.Playback_Seek(dtStart);
                if (eRet == XPlayerManagerError.ERR_NONE)
                {
                    MessageShow("");
                    
                }
                else {
                    MessageShow(string.Format("Seek ERR:{0}", eRet.ToString()));
                }
                DebugLog(string.Format("Playback Playback_Seek ERR:{0}", eRet.ToString()));
            }

        }

        /// <summary>
        /// 현재 정지 상태인 녹화된 비디오의 현재 스트림을 프레임 단위로 뒤로 또는 아래로 진행한다.
        /// </summary>
        public void SkipBack()
        {
            // Only traces; the player's position is not changed. SkipForward, SkipToEnd and
            // SkipToStart behave the same.
            DebugLog("SkipBack()");
        }

        /// <summary>
        /// 현재 정지 상태인 녹화된 비디오의 현재 스트림을 프레임 단위로 뒤로 또는 위로 진행한다.
        /// </summary>
        public void SkipForward()
        {
            // Trace only.
            DebugLog("SkipForward()");
        }


        /// <summary>
        /// 현재 비디오 spool의 끝으로 이동
        /// </summary>
        public void SkipToEnd()
        {
            // Trace only.
            DebugLog("SkipToEnd()");
        }


        /// <summary>
        /// 현재 비디오 spool의 시작으로 이동
        /// </summary>
        public void SkipToStart()
        {
            // Trace only.
            DebugLog("SkipToStart()");
        }

        /// <summary>
        /// Viewer에게 TimeLine에 있는 비디오 프레임 찾는다.
        /// </summary>
        public void AdjustTimeFrame(DateTime newVal, Boolean findNearest)
        {
            // Stores the requested time as local time in both _AdjTime and _startTime. A connected
            // player restarts playback there at once and _AdjTime is cleared; otherwise the time
            // waits in _AdjTime for the next PlayRecorded. findNearest is only traced.
            DebugLog("AdjustTimeFrame() Time= " + newVal.ToLocalTime().ToString("s") + " find= " + findNearest.ToString());

            this._AdjTime = newVal.ToLocalTime();
            this._startTime = this._AdjTime.Value;

            if (this.rtspPlayer != null)
            {
                if (this.rtspPlayer.IsConnected())
                {
                    StopVideo();
                    Playback(this._AdjTime.Value, this._endTime);
                    this._AdjTime = null;
                }
            }

        }

        #endregion IRecordedVideo 인터페이스

        #region ITimelineIntegration 인터페이스

        /// <summary>
        /// timeline 에 비디오가 라이브중인지 체크
        /// </summary>
        public Boolean AllowScrollingVideo(DateTime dateTime)
        {
            // Returns false for every time given.
            DebugLog("AllowScrollingVideo() " + dateTime.ToLocalTime().ToString("s"));

            return false;
        }
        #endregion ITimelineIntegration 인터페이스

        #region IAudio 인터페이스

        /// <summary>
        /// 비디오 장치의 라이블 오디오 인지 체크
        /// </summary>
        public Boolean IsAudio()
        {
            // No player means no audio.
            DebugLog("IsAudio()");

            if (this.rtspPlayer == null)
            {
                return false;
            }

            return this.rtspPlayer.IsAudio();
        }

        /// <summary>
        /// 현재 오디이오에 mute 인지 체
        /// </summary>
        public Boolean IsMuted()
        {
            // No player counts as muted.
            DebugLog("IsMuted()");

            if (this.rtspPlayer == null)
            {
                return true;
            }

            return this.rtspPlayer.IsMuted();
        }

        /// <summary>
        /// 오디오 음성 출력
        /// </summary>
        private Boolean isListenToAudio = false;
        /// <summary>
        /// Records the choice in isListenToAudio so that Playback applies it again on its next
        /// open, and applies it now when a player exists.
        /// </summary>
        public void ListenToAudio()
        {
            DebugLog("ListenToAudio()");

            this.isListenToAudio = true;
            if (this.rtspPlayer != null)
            {
                this.rtspPlayer.ListenToAudio();
            }
        }

        /// <summary>
        /// 오디오 음성 Mute
        /// </summary>
        public void MuteAudio()
        {
            // Clears the flag, so the next Playback open no longer calls ListenToAudio, and mutes
            // the current player if there is one.
            DebugLog("MuteAudio()");

            this.isListenToAudio = false;
            if (this.rtspPlayer != null)
            {
                this.rtspPlayer.MuteAudio();
            }
        }



        #endregion IAudio 인터페이스

        #region IVideoFrameControl 인터페이스

        /// <summary>
        /// Digital PTZ 사용 여부 확인
        /// </summary>
        public Boolean DigitalPTZEnabled
        {
            // Throws NotImplementedException on every read, as do DigitalPTZSupported and
            // ZoomFactor.
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Digital PTZ 지원 여부 확인
        /// </summary>
        public Boolean DigitalPTZSupported
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Digital PTZ 사용 여부 옵션 설정
        /// </summary>
        public void EnableDigitalPTZ(Boolean newVal)
        {
            // Throws NotImplementedException for any value.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Digital PTZ 의 현재 zoom 배율 확인
        /// </summary>
        public Int32 ZoomFactor
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Wave VMS Camera PTZ 기능과 연관 
        /// </summary>
        public void PanTilt(Double panSpeedRatio, PanDirectionEnum panDirection, Double tiltSpeedRatio, TiltDirectionEnum tiltDirection) { }

        /// <summary>
        /// Wave VMS Camera PTZ 기능과 연관 
        /// </summary>
        public void Pan(Double speedRatio, PanDirectionEnum direction) { }

        /// <summary>
        /// Wave VMS Camera PTZ 기능과 연관 
        /// </summary>
        public void Tilt(Double speedRatio, TiltDirectionEnum direction) { }

        /// <summary>
        /// Wave VMS Camera PTZ 기능과 연관 
        /// </summary>
        public void Zoom(Double speedRatio, ZoomDirectionEnum direction)
        {
            // Throws NotImplementedException, while Pan, Tilt and PanTilt return without doing
            // anything.
            throw new NotImplementedException();
        }

        #endregion IVideoFrameControl 인터페이스

        #region 내부함수

        /// <summary>
        /// Ends the session but, unlike PlayerDestroy, keeps the viewer and the RtspPlayerCS
        /// object, so the same object can take a new PlayerCreate.
        /// </summary>
        void StopVideo()
        {
            DebugLog("StopVideo()");

            if (this.rtspPlayer != null)
            {
                this.rtspPlayer.MediaClose();
                this.rtspPlayer.Disconnect();
                this.rtspPlayer.PlayerDestroy();
            }
        }
        #endregion

        #region exportVideo

        /// <summary>
        /// Resets the Export* status, then starts doExportThread with the range in local time, the
        /// target folder and the current camera. The call returns at once, and the host polls
        /// ExportProgress, ExportCompleted and ExportSuccessful.
        /// </summary>
        public void ExportVideo(DateTime StartDateTime, DateTime EndDateTime, String paramMedia)
        {
            DebugLog("ExportVideo() " + StartDateTime.ToLocalTime().ToString("s") + " - " + EndDateTime.ToLocalTime().ToString("s") + " => " + paramMedia);

            ExportProgress = 0;
            ExportMessage = "";
            ExportSuccessful = false;
            ExportCompleted = false;
            exportDone.Reset();

            ExportThreadParam param = new ExportThreadParam();
            param.Start = StartDateTime.ToLocalTime();
            param.End = EndDateTime.ToLocalTime();
            param.FolderPath = paramMedia;
            param.m_camera = this.m_camera;
            param.objExport = this;

            // The thread is kept in m_threadExport for CancelExport; a second ExportVideo replaces
            // the reference while the first thread keeps running.
            m_threadExport = new Thread(new ParameterizedThreadStart(doExportThread));
            m_threadExport.Start(param);

        }

        /// <summary>
        /// Returns ASCII "user:password" in Base64 for Basic and an empty string for any other
        /// scheme; ipaddress and versionInfo do not change the result. Example: user "a" and
        /// password "b" give "YTpi".
        /// </summary>
        public String GetAuthorizationParam(string authType, string ipaddress, string username, string password, string versionInfo) {
            string encAuth = "";

            if (authType == "Basic")
            {
                encAuth = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(username + ":" + password));
            }

            return encAuth;
        }

        /// <summary>
        /// Runs on the export thread. It repeats the version probe in locals to choose Basic or
        /// Bearer, looks up the camera name for the file name, downloads the range as .mkv from the
        /// server's /hls path into the folder, and reports through the control's Export*
        /// properties.
        /// </summary>
        private void doExportThread(object objParam)
        {
            ExportThreadParam param = (ExportThreadParam)objParam;

            IIPConnectionSettings ipconfig = param.m_camera as IIPConnectionSettings;
            IVideoChannelDetails chid = param.m_camera as IVideoChannelDetails;
            VideoControl exportVideo = (VideoControl)param.objExport;

            exportVideo.ExportProgress = 1;

            // The camera must also implement IVideoChannelDetails, because chid is used without a
            // null check.
            if (ipconfig != null)
            {
                exportVideo.ExportMessage = "OK";

                string chName = "Camera";
                string chID = chid.VideoChannel.TrimBrackets();
                string authType = "Bearer";

                WaveRESTClient wrc = new WaveRESTClient(ipconfig.IPAddress, ipconfig.Username, ipconfig.Password, "Bearer", "https");
                // Blocks this thread on the async call. The probe matches CheckVersion but keeps
                // its results local, leaving the control's authType and version fields unchanged.
                var webhomeResult = wrc.getWebHomeAsync().GetAwaiter().GetResult();

                string statisticsReportLastVersion;
                if (webhomeResult.Error == 0)
                {
                    DebugLog("getWebHomeAsync: " + webhomeResult.Server);
                    statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(webhomeResult.Server);
                    // A major version of "4" selects Basic; "4.2.x", for example, splits to "4".
                    if (statisticsReportLastVersion.Split('.')[0] == "4")
                    {
                        authType = "Basic";
                    }
                }
                else
                {
                    statisticsReportLastVersion = "";
                    DebugLog("getWebHomeAsync: " + webhomeResult.Error.ToString() + ": " + webhomeResult.ErrorMessage);
                }

                // Bearer fetches a session token for the download header and takes the name from
                // the device record; Basic takes it from the camera list. If the lookup fails the
                // name stays "Camera".
                string BearerSessionToken = "";
                if (authType == "Bearer")
                {
                    WaveRESTClient restClient = new WaveRESTClient(ipconfig.IPAddress, ipconfig.Username, ipconfig.Password, "Bearer", "https");
                    restClient.Version = WaveVMSApi.Utility.GetVersionFromVersionString(statisticsReportLastVersion);
                    BearerSessionToken = restClient.GetSessionTokenAsync().GetAwaiter().GetResult();

                    GetDeviceRecordResult dev = restClient.getDeviceRecordAsync(chID).GetAwaiter().GetResult();
                    if (dev.Error == 0 && dev.Response != null)
                    {
                        chName = dev.Response.name;
                    }
                }
                else
                {
                    WaveServerAPIClient wapic = new WaveServerAPIClient(ipconfig.IPAddress, ipconfig.Username, ipconfig.Password, authType, "https");
                    getCamerasExResult cert = wapic.getCamerasExAsync(chID).GetAwaiter().GetResult();
                    if (cert.Error == 0 && cert.Cameras != null && cert.Cameras.Length > 0)
                    {
                        chName = cert.Cameras[0].name;
                    }
                }

                // Example: camera "Door" starting at 14:05:09 gives Door_<yyyyMMdd>_140509.mkv; an
                // empty or whitespace name falls back to Camera.
                string filename = string.Format("{0}_{1}_{2}.mkv",
                                                string.IsNullOrWhiteSpace(chName) ? "Camera" : chName,
                                                param.Start.ToString("yyyyMMdd"),
                                                param.Start.ToString("HHmmss"));

                string filepath = Path.Combine(param.FolderPath, filename);
                DebugLog(filepath);

                string urlex = string.Format("/hls/{0}.mkv", chID);
                string urlqs = "";

                // hls용 쿼리스트링
                System.Collections.Generic.Dictionary<string, string> dict = new System.Collections.Generic.Dictionary<string, string>();
                // pos is the start in UTC milliseconds, and duration is the whole seconds of the
                // range with any fraction dropped, so a 90.7-second range gives 90.
                dict.Add("pos", WaveVMSApi.Utility.LocalDateTimeToUtcMs(param.Start).ToString());
                dict.Add("duration", ((int)(param.End - param.Start).TotalSeconds).ToString());

                // The dictionary always holds two entries at this point, so the query string is
                // always appended.
                if (dict.Count() > 0)
                {
                    urlqs = urlqs + "?" + string.Join("&", dict.Select(x => x.Key + "=" + x.Value));
                }

                Uri baseUri = new Uri(string.Format("{0}{1}{2}", Uri.UriSchemeHttps, Uri.SchemeDelimiter, ipconfig.IPAddress), UriKind.Absolute);
                Uri exUri = new Uri(urlex + urlqs, UriKind.Relative);
                UriBuilder url = new UriBuilder(new Uri(baseUri, exUri));

                DebugLog(url.ToString());
                try
                {
                    var clientHandler = new HttpClientHandler
                    {
                        UseDefaultCredentials = true
                    };

                    using (var client = new HttpClient(clientHandler))
                    {

                        // Basic sends the Base64 pair, and for Bearer the empty result is replaced
                        // by the session token.
                        string authParam = GetAuthorizationParam(authType, ipconfig.IPAddress, ipconfig.Username, ipconfig.Password, statisticsReportLastVersion);
                        if (authType == "Bearer")
                        {
                            authParam = BearerSessionToken;
                        }

                        client.DefaultRequestHeaders.Add("UserAgent", "Mozilla/5.0 (Windows NT 10.0; Win64; x64)");
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(authType, authParam);
                        // .Result blocks until the response headers arrive; a non-success status
                        // throws, and the exception reaches the catch below.
                        using (Stream stream = client.GetStreamAsync(url.ToString()).Result)
                        {
                            byte[] buffer = new byte[1024];
                            int chunksRead = 0;
                            int readCount = -1;
                            // FileMode.Create overwrites an existing file with the same name.
                            using (BinaryWriter bw = new BinaryWriter(File.Open(filepath, FileMode.Create, FileAccess.Write)))
                            {
                                do
                                {
                                    // The last read returns 0, so the loop writes one zero-length
                                    // chunk before it stops.
                                    readCount = stream.Read(buffer, 0, buffer.Length);
                                    bw.Write(buffer, 0, readCount);
                                    bw.Flush();
                                    chunksRead++;

                                    // With 1024-byte chunks, progress is chunk count / 1024, about
                                    // one point per MB, so 5,000 chunks give 4. Updates stop once
                                    // the value reaches 98, and the first chunks turn the initial
                                    // 1 into 0.
                                    if(exportVideo.ExportProgress < 98)
                                    {
                                        exportVideo.ExportProgress = chunksRead / 1024;
                                    }

                                } while (readCount != 0);

                                // Success is reported only after the stream has signalled its end.
                                exportVideo.ExportProgress = 100;
                                exportVideo.ExportSuccessful = true;
                                exportVideo.ExportCompleted = true;
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any exception from the lookup or the download ends here; a partly written
                    // file stays on disk, and ExportCompleted still turns true.
                    DebugLog(exc.ToString());
                    exportVideo.ExportMessage = exc.Message;
                    exportVideo.ExportSuccessful = false;
                    exportVideo.ExportCompleted = true;
                }
            }
            else
            {
                exportVideo.ExportMessage = "Parameter undefined";
                exportVideo.ExportSuccessful = false;
                exportVideo.ExportCompleted = true;
                exportVideo.ExportProgress = 0;
            }
        }

        /// <summary>
        /// Aborts the export thread and drops the reference; the Export* properties keep their last
        /// values, so ExportCompleted can still read false afterwards.
        /// </summary>
        public void CancelExport()
        {
            DebugLog("CancelExport()");

            if (m_threadExport != null)
            {
                m_threadExport.Abort();
            }
            m_threadExport = null;
        }

        /// <summary>
        /// Each read is traced; the export thread writes it to "OK" at start or to the error text
        /// on failure.
        /// </summary>
        public String ExportMessage
        {
            get
            {
                DebugLog("get_ExportMessage: " + this.m_ExportMessage);
                return this.m_ExportMessage;
            }
            set
            {
                this.m_ExportMessage = value;
            }
        }

        /// <summary>
        /// Written by the export thread and read from the host's thread without a lock; reads and
        /// writes of an int are atomic.
        /// </summary>
        public Int32 ExportProgress
        {
            get
            {
                return this.m_ExportProgress;
            }
            set
            {
                this.m_ExportProgress = value;
            }
        }

        /// <summary>
        /// Meaningful only once ExportCompleted is true; before that it holds the false set by
        /// ExportVideo.
        /// </summary>
        public Boolean ExportSuccessful
        {
            get
            {
                DebugLog("ExportSuccessful: " + this.m_ExportSuccessful.ToString());
                return this.m_ExportSuccessful;
            }
            set
            {
                this.m_ExportSuccessful = value;
            }
        }

        /// <summary>
        /// Turns true on success, on any caught exception and on missing connection settings.
        /// </summary>
        public Boolean ExportCompleted
        {
            get
            {
                DebugLog("ExportCompleted: " + this.m_ExportCompleted.ToString());
                return this.m_ExportCompleted;
            }
            set
            {
                this.m_ExportCompleted = value;
            }
        }


        #endregion exportVideo

        #region ITagVideoControl 인터페이스

        /// <summary>
        /// Only traces, as do StopRecording and TagVideo.
        /// </summary>
        public void StartRecording()
        {
            DebugLog("StartRecording()");
        }

        /// <summary>
        /// Trace only.
        /// </summary>
        public void StopRecording()
        {
            DebugLog("StopRecording()");
        }

        /// <summary>
        /// Only traces the requested range in local time.
        /// </summary>
        public void TagVideo(DateTime tagVideoStartDateTime, DateTime tagVideoEndDateTime)
        {
            DebugLog("TagVideo() " + tagVideoStartDateTime.ToLocalTime().ToString("s") + " - " + tagVideoEndDateTime.ToLocalTime().ToString("s"));
        }

        #endregion ITagVideoControl 인터페이스


        /// <summary>
        /// A null settings object returns at once and leaves authType and
        /// statisticsReportLastVersion as the previous call left them.
        /// </summary>
        private void CheckVersion(IIPConnectionSettings iPConnectionSettings)
        {
            if (iPConnectionSettings == null)
            {
                return;
            }

            CheckVersion(iPConnectionSettings.IPAddress, iPConnectionSettings.Username, iPConnectionSettings.Password);
        }

        /// <summary>
        /// Resets authType to Bearer, reads the server's web home, takes the version from its
        /// Server header and switches to Basic when the major version is "4". Any error empties the
        /// version, which PlayLive and Playback treat as not connected.
        /// </summary>
        private void CheckVersion(string hostaddress, string username, string password)
        {
            authType = "Bearer";

            WaveRESTClient wrc = new WaveRESTClient(hostaddress, username, password, "Bearer", "https");
            var webhomeResult = wrc.getWebHome();

            if (webhomeResult.Error == 0)
            {
                DebugLog("CheckVersion: " + webhomeResult.Server);
                this.statisticsReportLastVersion = WaveVMSApi.Utility.GetVersionFromHeaderServer(webhomeResult.Server);
                if (statisticsReportLastVersion.Split('.')[0] == "4")
                {
                    authType = "Basic";
                }
            }
            else
            {
                statisticsReportLastVersion = "";
                DebugLog("CheckVersion: " + webhomeResult.Error.ToString() + ": " + webhomeResult.ErrorMessage);
            }
        }




        #region 이벤트

        /// <summary>
        /// Native player events are only traced by their PlayManagerEventType name; a value outside
        /// the enum is traced as its number.
        /// </summary>
        private void DoEventCallback(int eventType, int systemID, IntPtr eventParam, IntPtr pUserData)
        {
            PlayManagerEventType playManagerEvent = (PlayManagerEventType)eventType;
            DebugLog(string.Format("DoEventCallback({0})", playManagerEvent.ToString()));
        }

        /// <summary>
        /// Viewer events are traced in the same way, using the same enum.
        /// </summary>
        private void DoViewerEventCallback(int eventType, int vieweID, IntPtr eventParam, IntPtr pUserData)
        {
            PlayManagerEventType playManagerEvent = (PlayManagerEventType)eventType;
            DebugLog(string.Format("DoViewerEventCallback({0})", playManagerEvent.ToString()));
        }

        #endregion 이벤트

        #region var

        /// <summary>
        /// Guards VideoControl_Load so that the viewer is created at most once.
        /// </summary>
        bool firstime = true;

        /// <summary>
        /// rtsp player Handle
        /// </summary>
        private RtspPlayerCS rtspPlayer;

        /// <summary>
        /// Last size from GetImageSize; 0 means unknown, which UpdateFrameSize treats as fit to the
        /// control.
        /// </summary>
        private int m_nImageWidth;

        private int m_nImageHeight;

        /// <summary>
        /// False until AspectRatio is set, so by default the video stretches to fill the control.
        /// </summary>
        private Boolean m_bAspectRatio;


        /// <summary>
        /// Shared result of CheckVersion, read by PlayLive and Playback right after the probe.
        /// </summary>
        private string authType = "Bearer";

        /// <summary>
        /// Server version from the last CheckVersion; an empty value means the probe failed.
        /// </summary>
        private string statisticsReportLastVersion = "";

        #endregion var

        #region export

        /// <summary>
        /// Set by ExportVideo and cleared by CancelExport.
        /// </summary>
        private Thread m_threadExport = null;

        private int m_ExportProgress = 0;

        private bool m_ExportSuccessful = false;

        private bool m_ExportCompleted = false;

        private ManualResetEvent exportDone = new ManualResetEvent(false);

        private string m_ExportMessage = string.Empty;

        #endregion export

        #region Component Designer

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label_Message;

        private System.Windows.Forms.PictureBox pictureBox_Video;

        private System.Windows.Forms.Label label_License_Message;

        /// <summary>
        /// Tears down the player before disposing the child components and the base control;
        /// PlayerDestroy's null check makes a later finalizer run do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DebugLog("Dispose enter " + disposing.ToString());

            this.PlayerDestroy();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            DebugLog("Dispose leave");
        }

        /// <summary>
        /// Designer layout: status label docked at the bottom, picture box anchored on all sides,
        /// and license label anchored left and right across the middle. The constructor then
        /// overrides several of these colours and texts.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Message = new System.Windows.Forms.Label();
            this.pictureBox_Video = new System.Windows.Forms.PictureBox();
            this.label_License_Message = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Video)).BeginInit();
            this.SuspendLayout();

            this.label_Message.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label_Message.ForeColor = System.Drawing.Color.Red;
            this.label_Message.Location = new System.Drawing.Point(0, 296);
            this.label_Message.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.label_Message.Name = "label_Message";
            this.label_Message.Size = new System.Drawing.Size(421, 24);
            this.label_Message.TabIndex = 0;
            this.label_Message.Text = "Connecting";
            this.label_Message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.pictureBox_Video.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox_Video.Location = new System.Drawing.Point(0, 32);
            this.pictureBox_Video.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.pictureBox_Video.Name = "pictureBox_Video";
            this.pictureBox_Video.Size = new System.Drawing.Size(420, 250);
            this.pictureBox_Video.TabIndex = 1;
            this.pictureBox_Video.TabStop = false;

            this.label_License_Message.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.label_License_Message.BackColor = System.Drawing.Color.Transparent;
            this.label_License_Message.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_License_Message.ForeColor = System.Drawing.Color.Red;
            this.label_License_Message.Location = new System.Drawing.Point(0, 149);
            this.label_License_Message.Name = "label_License_Message";
            this.label_License_Message.Size = new System.Drawing.Size(418, 26);
            this.label_License_Message.TabIndex = 2;
            this.label_License_Message.Text = "Software Not Licensed";
            this.label_License_Message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.label_License_Message);
            this.Controls.Add(this.label_Message);
            this.Controls.Add(this.pictureBox_Video);
            this.Name = "VideoControl";
            this.Size = new System.Drawing.Size(421, 320);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_Video)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion Component Designer
    }
}

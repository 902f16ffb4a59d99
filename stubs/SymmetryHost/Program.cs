// Stand-in for the Symmetry security host (not part of the product): it does the host's part for
// the plug-in and no more, one command-line verb a job. It registers the plug-in as regasm does,
// finds it by the host's component category, creates its classes by class id and calls them
// through the host interfaces.
//   register | unregister | types
//   server <host:port> <user> <password> [seconds]   connect, cameras, pages, save and load
//   alarms <host:port> <user> <password> <seconds> [all]   txn providers raising alarms (all: every type enabled)
//   camera|ptz|presets|recording|clips <host:port> <user> <password> <channel>   a camera's jobs
//   video <host:port> <user> <password> <channel> <export folder> [screenshot.png]   VideoControl in a window
//   tours <host:port> <user> <password> <channel>   the PTZ Tours page, used as a person would
//   licence-manage <manager host> <port>   the licence page: the manager's address applied, its answer shown
//   licence-refresh <seconds>   the plug-in started; its background licence refresh, then the page
//   licence-local <licence key> <licence file>   the local licence page (a control for other programs)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Win32;
using SymCamera;
using SymConfig;
using SymEvents;
using SymVideoServer;

namespace SymmetryHost
{
    public static class Program
    {
        public const string PluginCategory = "{18A359CD-5881-4569-A8FE-2B02FA5D2256}";
        public static readonly Assembly PluginAssembly = typeof(QUARIRIA.ZallaRio.Plugin).Assembly;

        static Program()
        {
            // The plug-in's blocking calls each hold a pool thread while they wait; a host's pool
            // grows for them, Mono's only slowly.
            ThreadPool.SetMinThreads(64, 64);
        }

        /// <summary>
        /// Mono's HttpWebRequest completes on the synchronization context of its caller, which the
        /// plug-in's blocking waits on the window's thread would hold: the windows run without one.
        /// </summary>
        static void WindowsWithoutSynchronizationContext()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        public static int Main(string[] args)
        {
            string verb = args.Length > 0 ? args[0] : "";
            if (Environment.GetEnvironmentVariable("SYMMETRYHOST_TRACE") == "1")
            {
                System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.ConsoleTraceListener());
            }
            switch (verb)
            {
                case "register":
                    Register(true);
                    Console.WriteLine("registered; plug-ins of the host's category: " + string.Join(" ", FindPlugins()));
                    return 0;
                case "unregister":
                    Register(false);
                    Console.WriteLine("unregistered; plug-ins of the host's category: " + string.Join(" ", FindPlugins()));
                    return 0;
                case "types":
                    foreach (string clsid in FindPlugins())
                    {
                        IPlugin plugin = (IPlugin)Create(clsid);
                        for (int i = 0; i < plugin.PluginObjectCount; i++)
                        {
                            PluginProperties props = new PluginProperties();
                            plugin.PluginObjectProperties(i, props);
                            Console.WriteLine("{0}: {1} class {2} server {3} category {4}", i, props.DisplayText, props.CoClassGUID, props.ServerCoClassGUID, props.CategoryGUID);
                        }
                    }
                    return 0;
                case "server":
                    RunServer(args[1], args[2], args[3], args.Length > 4 ? int.Parse(args[4]) : 3);
                    return 0;
                case "alarms":
                    RunAlarms(args[1], args[2], args[3], int.Parse(args[4]), Console.Out, args.Length > 5 && args[5] == "all" ? EnableAllAlarmTypes : (Action<object, List<object>>)null);
                    return 0;
                case "camera":
                case "ptz":
                case "presets":
                case "recording":
                case "clips":
                    RunCamera(verb, CreateCamera(ConnectServer(args[1], args[2], args[3]), args[4]));
                    return 0;
                case "tours":
                    object tourCamera = CreateCamera(ConnectServer(args[1], args[2], args[3]), args[4]);
                    RunTours(tourCamera, Console.Out);
                    PropertyBag tourBag = new PropertyBag();
                    ((ISMSItemPropertyBagStorage)tourCamera).Save(tourBag);
                    IPTZPresetTours loadedTours = (IPTZPresetTours)CreateCamera(ConnectServer(args[1], args[2], args[3]), args[4], tourBag);
                    Console.WriteLine("camera saved and loaded with {0} tour(s): {1}", loadedTours.PTZPresetTourCount, loadedTours.PTZPresetTourCount > 0 ? loadedTours[0].Description : "");
                    ReopenTours(loadedTours, Console.Out);
                    return 0;
                case "licence-manage":
                    ShowLicencePage(typeof(QUARIRIA.ZallaRio.ConfigPages.LicenseManagePage), Console.Out, page =>
                    {
                        Field<TextBox>(page, "textBox_Server_Address").Text = args[1];
                        Field<TextBox>(page, "textBox_Server_Port").Text = args[2];
                        Click(Field<Button>(page, "BTN_Server_Apply"));
                    }, "label_License_Status_Message", "label_LastUpdate_Message", "textBox_LicenseKey", "textBox_LicenseStatus");
                    return 0;
                case "licence-refresh":
                    Create(typeof(QUARIRIA.ZallaRio.Plugin).GUID.ToString("B"));
                    Thread.Sleep(int.Parse(args[1]) * 1000);
                    ShowLicencePage(typeof(QUARIRIA.ZallaRio.ConfigPages.LicenseManagePage), Console.Out, page => { }, "label_License_Status_Message");
                    return 0;
                case "licence-local":
                    ShowLicencePage(typeof(QUARIRIA.ZallaRio.ConfigPages.LicenseLocalPage), Console.Out, page =>
                    {
                        Console.WriteLine("licences: " + Field<System.Collections.IList>(page, "activeLicensesBindingList").Count);
                        Field<TabControl>(page, "tabControl_Activation").SelectedTab = Field<TabPage>(page, "tabPage_Manual");
                        Field<MaskedTextBox>(page, "maskedTextBox_Manual_LicenseKey").Text = args[1];
                        Click(Field<Button>(page, "Btn_Manual_RequestCode_Generate"));
                        Console.WriteLine("request code: " + Field<MaskedTextBox>(page, "maskedTextBox_Manual_RequestCode").Text);
                        Field<MaskedTextBox>(page, "maskedTextBox_Manual_ActiveCode").Text = "ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ-ZZZZZ";
                        Click(Field<Button>(page, "Btn_Manual_License_Active"));
                        Field<TextBox>(page, "textBox_LicenseFile_Filename").Text = args[2];
                        Click(Field<Button>(page, "Btn_LicenseFile_License_Active"));
                    }, "label_License_Status_Message");
                    return 0;
                case "video":
                    RunVideo(CreateCamera(ConnectServer(args[1], args[2], args[3]), args[4]), args[5], args.Length > 6 ? args[6] : null);
                    return 0;
                default:
                    Console.Error.WriteLine("usage: SymmetryHost.exe register|unregister|types | video <host:port> <user> <password> <channel> <folder> [screenshot] | server|alarms <host:port> <user> <password> [seconds] | camera|ptz|presets|recording|clips <host:port> <user> <password> <channel>");
                    return 2;
            }
        }

        public static string ServerClass => typeof(QUARIRIA.ZallaRio.Server).GUID.ToString("B");
        public static string CameraClass => typeof(QUARIRIA.ZallaRio.Camera).GUID.ToString("B");

        /// <summary>
        /// A video server with its connection settings, connected: the host's Add of a server.
        /// </summary>
        public static object ConnectServer(string host, string user, string password)
        {
            object server = Create(ServerClass);
            IIPConnectionSettings settings = (IIPConnectionSettings)server;
            settings.IPAddress = host;
            settings.Username = user;
            settings.Password = password;
            settings.Offline = false;
            ((IOnlineConfiguration)server).UseOnlineConfiguration = true;
            ((IOfflineMonitoringStateProvider)server).OfflineMonitoringEnabled = true;
            ((ISMSItemPropertyBagStorage)server).Load(new PropertyBag());
            ((IConnect)server).Connect();
            return server;
        }

        /// <summary>
        /// The cameras of a server, each a Camera object of its channel, as the host creates them.
        /// </summary>
        public static List<object> CreateCameras(object server)
        {
            var cameras = new List<object>();
            IVideoChannelDetailsCollection channels = ((IVideoChannelDetailsProvider)server).VideoChannelDetails;
            for (int i = 1; i <= channels.Count; i++)
            {
                cameras.Add(CreateCamera(server, channels[i].VideoChannel));
            }
            return cameras;
        }

        /// <summary>
        /// A Camera of one channel of its server, with the server's connection settings, loaded
        /// from a property bag (empty for a new camera).
        /// </summary>
        public static object CreateCamera(object server, string channel, PropertyBag bag = null)
        {
            object camera = Create(CameraClass);
            IIPConnectionSettings serverSettings = (IIPConnectionSettings)server, settings = (IIPConnectionSettings)camera;
            settings.IPAddress = serverSettings.IPAddress;
            settings.Username = serverSettings.Username;
            settings.Password = serverSettings.Password;
            ((IParentObject)camera).ParentObject = server;
            ((IVideoChannelProvider)camera).VideoChannel = channel;
            ((ISMSItemPropertyBagStorage)camera).Load(bag ?? new PropertyBag());
            ((IOnlineConfiguration)camera).UseOnlineConfiguration = true;
            return camera;
        }

        static void RunCamera(string verb, object camera)
        {
            IPTZPresetSettings presets = (IPTZPresetSettings)camera;
            switch (verb)
            {
                case "camera":
                    IVideoChannelDetails details = (IVideoChannelDetails)camera;
                    Console.WriteLine("camera {0}: {1}, {2}, audio {3}, PTZ presets {4}", details.VideoChannel, details.DisplayText, ((IOnlineStatusProvider)camera).OnlineStatus,
                        ((IAudioSettings)camera).EnableAudio, presets.PTZPresetsSupported);
                    PrintPresets(presets);
                    ImplementedAlarmTypesCollection types = ((IImplementedAlarmTypes)camera).ImplementedAlarmTypeCollection;
                    Console.WriteLine("alarm types: " + string.Join(" ", Enumerable.Range(0, types.Count).Select(i => types[i].ImplementedAlarmType + "=" + types[i].Enabled)));
                    Console.WriteLine("txn provider class: " + ((IDeviceTxnProviderDetails)camera).TxnProviderClass);
                    Console.WriteLine("streaming: " + ((IStreamingMediaURL)camera).StreamingMediaURL() + " recording: " + ((IStreamingMediaForRecordingURL)camera).StreamingMediaForRecordingURL());
                    Console.WriteLine("config pages: " + string.Join(" ", ConfigPages(camera)));
                    PropertyBag bag = new PropertyBag();
                    ((ISMSItemPropertyBagStorage)camera).Save(bag);
                    Console.WriteLine("saved: " + string.Join(" ", Enumerable.Range(0, bag.Count).Select(i => bag[i])));
                    break;
                case "ptz":
                    ((IPTZController)camera).Pan(0.5, PanDirectionEnum.PTZ_PAN_LEFT);
                    Thread.Sleep(1000);
                    ((IPTZController)camera).Tilt(0.25, TiltDirectionEnum.PTZ_TILT_DOWN);
                    Thread.Sleep(1000);
                    ((IPTZZoomController)camera).Zoom(0.5, ZoomDirectionEnum.PTZ_ZOOM_IN);
                    Thread.Sleep(1000);
                    ((IPTZFocusController)camera).Focus(1, FocusDirectionEnum.PTZ_FOCUS_NEAR);
                    Thread.Sleep(1000);
                    ((IPTZVariable)camera).PanTilt(0, PanDirectionEnum.PTZ_PAN_RIGHT, 0, TiltDirectionEnum.PTZ_TILT_UP);
                    Thread.Sleep(1000);
                    Console.WriteLine("sent: pan left 0.5, tilt down 0.25, zoom in 0.5, focus near 1, stop");
                    break;
                case "presets":
                    PrintPresets(presets);
                    presets.SendPreset(1);
                    Console.WriteLine("went to preset 1");
                    ((IActivatePTZPreset)camera).ActivatePresetReference(presets[0].UniqueReference);
                    Console.WriteLine("went to preset " + presets[0].UniqueReference);
                    presets.RemovePreset(presets.PTZPresetCount - 1);
                    Console.WriteLine("removed preset " + (presets.PTZPresetCount - 1));
                    break;
                case "recording":
                    ((IRecordingControl)camera).StartRecording();
                    Thread.Sleep(2000);
                    Console.WriteLine("recording on");
                    ((IRecordingControl)camera).StopRecording();
                    Thread.Sleep(2000);
                    Console.WriteLine("recording off");
                    ((ITagVideoControl)camera).TagVideo(DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
                    Thread.Sleep(2000);
                    Console.WriteLine("tagged");
                    break;
                case "clips":
                    IClipCollection clips = ((IClipSearch)camera).Search(DateTime.UtcNow.AddHours(-3), DateTime.UtcNow, false);
                    for (int i = 0; i < clips.ClipCount; i++)
                    {
                        IClip clip = clips.get_Clip(i);
                        Console.WriteLine("clip {0:s}Z - {1:s}Z", clip.StartDateTime, clip.EndDateTime);
                    }
                    break;
            }
        }

        /// <summary>
        /// The video window of a camera, created by its ProgId as the host's video wrapper does.
        /// </summary>
        public static Control CreateVideoControl()
        {
            WindowsWithoutSynchronizationContext();
            Type type = PluginAssembly.GetTypes().First(t => ((ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute)))?.Value == "QUARIRIA.ZallaRio.VideoControl");
            return (Control)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Shows a VideoControl in a window and drives it through the host's video interfaces:
        /// live, recorded playback, timeline, pause and resume, speed, audio and an export.
        /// </summary>
        static void RunVideo(object camera, string folder, string screenshot)
        {
            WindowsWithoutSynchronizationContext();
            Form form = new Form { Text = "Video", Width = 640, Height = 400 };
            Control video = CreateVideoControl();
            video.Dock = DockStyle.Fill;
            form.Controls.Add(video);
            form.Shown += (s, e) =>
            {
                SymVideo.IVideo ivideo = (SymVideo.IVideo)video;
                ivideo.Camera = camera;
                ivideo.PlayLive();
                Console.WriteLine("live: initialised {0}, paused {1}, frame time {2:s}", ivideo.IsVideoInitialised(), ((SymVideo.IVideoState)video).IsVideoPaused, ivideo.GetFrameTime());
                SaveScreenshot(form, screenshot);

                DateTime start = DateTime.UtcNow.AddMinutes(-58);
                ((SymVideo.IRecordedVideo)video).PlayRecorded(start, start.AddMinutes(5));
                Console.WriteLine("playback from {0:s}: frame time {1:s}", start.ToLocalTime(), ivideo.GetFrameTime());
                ((SymVideo.ITimelineIntegration)video).AdjustTimeFrame(start.AddMinutes(2), true);
                Console.WriteLine("timeline to {0:s}: frame time {1:s}", start.AddMinutes(2).ToLocalTime(), ivideo.GetFrameTime());
                ivideo.Pause();
                Console.WriteLine("paused {0}", ((SymVideo.IVideoState)video).IsVideoPaused);
                ivideo.Resume();
                Console.WriteLine("resumed, paused {0}, frame time {1:s}", ((SymVideo.IVideoState)video).IsVideoPaused, ivideo.GetFrameTime());
                ((SymVideo.IVideoPlayback)video).IncreaseSpeed();
                Console.WriteLine("speed {0}, frame time {1:s}", ((SymVideo.IVideoPlayback)video).PlaybackSpeed, ivideo.GetFrameTime());
                ((SymVideo.IVideoPlayback)video).DecreaseSpeed();
                Console.WriteLine("speed {0}, frame time {1:s}", ((SymVideo.IVideoPlayback)video).PlaybackSpeed, ivideo.GetFrameTime());

                SymVideo.IAudio audio = (SymVideo.IAudio)video;
                audio.ListenToAudio();
                Console.WriteLine("audio {0}, muted {1}", audio.IsAudio(), audio.IsMuted());
                audio.MuteAudio();
                Console.WriteLine("muted {0}", audio.IsMuted());

                IExportVideo export = (IExportVideo)video;
                export.ExportVideo(start, start.AddMinutes(1), folder);
                for (int i = 0; i < 100 && !export.ExportCompleted; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                Console.WriteLine("export: completed {0}, successful {1}, {2}", export.ExportCompleted, export.ExportSuccessful, export.ExportMessage);
                form.Close();
            };
            Application.Run(form);
        }

        /// <summary>
        /// The PTZ Tours page of a camera, in a window, used as a person would: a preset created,
        /// a tour added through its dialog with the preset in it, the preset renamed and called,
        /// a second preset created and deleted, a jog button pressed; then the page is saved into
        /// the camera.
        /// </summary>
        public static void RunTours(object camera, System.IO.TextWriter output)
        {
            WithTourPage(camera, output, page =>
            {
                DataGridView presets = Field<DataGridView>(page, "PresetList");
                output.WriteLine("presets: " + string.Join(", ", Rows(presets)));

                presets.ClearSelection();
                Field<TextBox>(page, "textBox_PTZ_PresetName").Text = "Lobby";
                Click(Field<Button>(page, "Btn_PTZ_PresetSet"));
                output.WriteLine("created: " + string.Join(", ", Rows(presets)));

                Select(presets, "Lobby");
                Click(Field<Button>(page, "btnAdd"));
                Click(Field<Button>(page, "btnMoveRight"));
                PrintTours(page, output);

                Select(presets, "Lobby");
                Field<TextBox>(page, "textBox_PTZ_PresetName").Text = "Lobby door";
                Click(Field<Button>(page, "Btn_PTZ_PresetSet"));
                output.WriteLine("renamed: " + string.Join(", ", Rows(presets)));
                Select(presets, "Lobby door");
                Click(Field<Button>(page, "Btn_PTZ_PresetCall"));
                output.WriteLine("called: Lobby door");

                presets.ClearSelection();
                Field<TextBox>(page, "textBox_PTZ_PresetName").Text = "Temporary";
                Click(Field<Button>(page, "Btn_PTZ_PresetSet"));
                Select(presets, "Temporary");
                Click(Field<Button>(page, "Btn_PTZ_PresetDelete"));
                output.WriteLine("deleted: " + string.Join(", ", Rows(presets)));
                Press(page, "Btn_PTZ_Right");
                output.WriteLine("jogged right");
            });
        }

        /// <summary>
        /// The PTZ Tours page opened again on a camera: the tour that RunTours made ("Round trip")
        /// selected and printed with its presets, and the page saved into the camera.
        /// </summary>
        public static void ReopenTours(object camera, System.IO.TextWriter output)
        {
            output.WriteLine("page opened again");
            WithTourPage(camera, output, page =>
            {
                Select(Field<DataGridView>(page, "TourList"), "Round trip");
                PrintTours(page, output);
            });
        }

        static void WithTourPage(object camera, System.IO.TextWriter output, Action<Control> actions)
        {
            WindowsWithoutSynchronizationContext();
            string tourPage = ConfigPages(camera).First(x => new Guid(x) == new Guid("F4EE7626-786F-4209-9CB7-F59EE5E72171"));
            Control page = (Control)Create(tourPage);
            using (Form form = new Form { Width = 900, Height = 600 })
            {
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                ((IConfigPage)page).ConfigurableObject = camera;
                form.Show();
                Application.DoEvents();
                System.Windows.Forms.Timer answer = AnswerDialogs(form, output);
                ((IConfigPage)page).LoadPage();
                ((IActivateConfigPage)page).Activate();
                actions(page);
                ((IConfigPage)page).SavePage(camera);
                output.WriteLine("saved into the camera: {0} tour(s)", ((IPTZPresetTours)camera).PTZPresetTourCount);
                answer.Stop();
                form.Close();
            }
        }

        static void PrintTours(Control page, System.IO.TextWriter output) =>
            output.WriteLine("tours: " + string.Join(", ", Rows(Field<DataGridView>(page, "TourList"))) + " with " + string.Join(", ", Rows(Field<DataGridView>(page, "TourPresetList"))));

        /// <summary>
        /// A licence page in a window, loaded and activated; the person's actions, then the texts
        /// of the named controls. Message boxes are answered and printed.
        /// </summary>
        public static void ShowLicencePage(Type pageType, System.IO.TextWriter output, Action<Control> actions, params string[] shown)
        {
            WindowsWithoutSynchronizationContext();
            Control page = (Control)Activator.CreateInstance(pageType);
            using (Form form = new Form { Width = 800, Height = 600 })
            {
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                using (System.Windows.Forms.Timer answer = AnswerDialogs(form, output))
                {
                    ((IConfigPage)page).LoadPage();
                    ((IActivateConfigPage)page).Activate();
                    actions(page);
                    foreach (string name in shown)
                    {
                        output.WriteLine(name + ": " + Field<Control>(page, name).Text.Replace(Environment.NewLine, " | "));
                    }
                }
                ((IActivateConfigPage)page).Deactivate();
                page.Hide();
                form.Close();
            }
        }

        /// <summary>
        /// Answers the dialogs that open over a window as the person would: OK or Yes, and a name
        /// for a new tour; prints what each said.
        /// </summary>
        static System.Windows.Forms.Timer AnswerDialogs(Form main, System.IO.TextWriter output)
        {
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != main).ToList())
                {
                    if (dialog is QUARIRIA.ZallaRio.ConfigPages.AddTourItemUI add) add.Description = "Round trip";
                    output.WriteLine("dialog answered: " + (dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(dialog) ?? dialog.Text));
                    dialog.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<Button>()
                        .FirstOrDefault(b => new[] { "OK", "Yes", "&Yes" }.Contains(b.Text))?.PerformClick();
                }
            };
            answer.Start();
            return answer;
        }

        static T Field<T>(object page, string name) => (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(page);

        /// <summary>A jog button held down and let go: its MouseDown and MouseUp handlers.</summary>
        static void Press(object page, string button)
        {
            var mouse = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            foreach (string e in new[] { "_MouseDown", "_MouseUp" })
            {
                page.GetType().GetMethod(button + e, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { Field<Button>(page, button), mouse });
            }
        }

        /// <summary>A button pressed as a person would: nothing happens while it is disabled.</summary>
        public static void Click(Button button) => button.PerformClick();

        /// <summary>The descriptions of a grid's rows, as the person reads them.</summary>
        static IEnumerable<string> Rows(DataGridView grid) => grid.Rows.Cast<DataGridViewRow>().Select(Description);

        static string Description(DataGridViewRow row) => Convert.ToString(row.DataBoundItem?.GetType().GetProperty("Description")?.GetValue(row.DataBoundItem));

        static void Select(DataGridView grid, string text)
        {
            grid.ClearSelection();
            grid.Rows.Cast<DataGridViewRow>().First(r => Description(r) == text).Selected = true;
        }

        static void SaveScreenshot(Form form, string path)
        {
            if (path == null) return;
            Application.DoEvents();
            using (var bitmap = new System.Drawing.Bitmap(form.Width, form.Height))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(form.Location, System.Drawing.Point.Empty, form.Size);
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        static void PrintPresets(IPTZPresetSettings presets)
        {
            for (int i = 0; i < presets.PTZPresetCount; i++)
            {
                Console.WriteLine("preset {0}: {1} ({2})", presets.get_PTZPreset(i).Number, presets.get_PTZPreset(i).Description, presets[i].UniqueReference);
            }
        }

        public static List<string> ConfigPages(object configurable)
        {
            IConfigurableObject pages = (IConfigurableObject)configurable;
            return Enumerable.Range(0, pages.ConfigPageCount).Select(pages.get_ConfigPageClass).ToList();
        }

        /// <summary>
        /// The user's choice in the host's alarm configuration: every alarm type enabled.
        /// </summary>
        public static void EnableAllAlarmTypes(object server, List<object> cameras)
        {
            foreach (object device in new[] { server }.Concat(cameras))
            {
                ImplementedAlarmTypesCollection types = ((IImplementedAlarmTypes)device).ImplementedAlarmTypeCollection;
                for (int i = 0; i < types.Count; i++) types[i].Enabled = true;
            }
        }

        static void RunServer(string host, string user, string password, int seconds)
        {
            object server = ConnectServer(host, user, password);
            Console.WriteLine("online status: " + ((IOnlineStatusProvider)server).OnlineStatus);
            PrintChannels(server);
            Console.WriteLine("config pages: " + string.Join(" ", ConfigPages(server)));

            PropertyBag bag = new PropertyBag();
            ((ISMSItemPropertyBagStorage)server).Save(bag);
            Console.WriteLine("saved: " + string.Join(" ", Enumerable.Range(0, bag.Count).Select(i => bag[i])));
            object loaded = Create(ServerClass);
            ((IIPConnectionSettings)loaded).Offline = true;
            ((ISMSItemPropertyBagStorage)loaded).Load(bag);
            Console.WriteLine("loaded into a new server:");
            PrintChannels(loaded);
            ShowPages(server, ConfigPages(server), seconds);
        }

        static void PrintChannels(object server)
        {
            IVideoChannelDetailsCollection channels = ((IVideoChannelDetailsProvider)server).VideoChannelDetails;
            for (int i = 1; i <= channels.Count; i++)
            {
                Console.WriteLine("channel {0}: {1} {2}", i, channels[i].VideoChannel, channels[i].DisplayText);
            }
        }

        /// <summary>
        /// Shows the config pages of an object in a window of tabs, as the host's config dialog.
        /// </summary>
        public static void ShowPages(object configurable, IEnumerable<string> pageClasses, int seconds)
        {
            WindowsWithoutSynchronizationContext();
            Form form = new Form { Text = "Configuration", Width = 640, Height = 480 };
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            form.Controls.Add(tabs);
            var pages = new List<Control>();
            foreach (string pageClass in pageClasses)
            {
                Control page = (Control)Create(pageClass);
                IConfigPage configPage = (IConfigPage)page;
                configPage.ConfigurableObject = configurable;
                TabPage tab = new TabPage(configPage.Caption);
                page.Dock = DockStyle.Fill;
                tab.Controls.Add(page);
                tabs.TabPages.Add(tab);
                pages.Add(page);
            }
            // The pages load once the window is up; the window, and any message box a page
            // opened, closes after the given seconds.
            form.Shown += (s, e) =>
            {
                foreach (Control page in pages)
                {
                    ((IConfigPage)page).LoadPage();
                    ((IActivateConfigPage)page).Activate();
                    Console.WriteLine("page " + ((IConfigPage)page).Caption + " shown");
                }
            };
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = seconds * 1000 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList()) open.Close();
            };
            timer.Start();
            Application.Run(form);
        }

        /// <summary>
        /// Creates the txn providers of the server and its cameras on a thread that runs a
        /// dispatcher loop, as the host does, and collects the alarms they raise for some seconds.
        /// </summary>
        public static AlarmSink RunAlarms(string host, string user, string password, int seconds, System.IO.TextWriter output, Action<object, List<object>> configure = null)
        {
            AlarmSink sink = new AlarmSink(output);
            var providers = new List<IDeviceTxnProviderDestroy>();
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher dispatcher = null;
            ManualResetEvent started = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                started.Set();
                object server = ConnectServer(host, user, password);
                List<object> cameras = CreateCameras(server);
                configure?.Invoke(server, cameras);
                foreach (object device in new[] { server }.Concat(cameras))
                {
                    object provider = Create(((IDeviceTxnProviderDetails)device).TxnProviderClass);
                    ((IDeviceTxnProvider)provider).CreateTxnProvider(device, sink);
                    providers.Add((IDeviceTxnProviderDestroy)provider);
                }
                Dispatcher.PushFrame(frame);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.WaitOne();
            Thread.Sleep(seconds * 1000);
            foreach (IDeviceTxnProviderDestroy provider in providers.ToList())
            {
                provider.BeginDestroy();
                provider.WaitForDestroy();
            }
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => frame.Continue = false));
            thread.Join();
            return sink;
        }

        /// <summary>
        /// Calls the plug-in's [ComRegisterFunction] or [ComUnregisterFunction] methods, as regasm does.
        /// </summary>
        public static void Register(bool register)
        {
            Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (Type type in PluginAssembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(attribute, false)))
                {
                    method.Invoke(null, new object[] { type });
                }
            }
        }

        /// <summary>
        /// The class ids registered under the host's plug-in category.
        /// </summary>
        public static string[] FindPlugins()
        {
            using (RegistryKey clsids = Registry.ClassesRoot.OpenSubKey("CLSID"))
            {
                if (clsids == null) return new string[0];
                return clsids.GetSubKeyNames().Where(x => clsids.OpenSubKey(x + @"\Implemented Categories\" + PluginCategory) != null).ToArray();
            }
        }

        /// <summary>
        /// Creates the plug-in class with this class id, as the host's CoCreateInstance does.
        /// </summary>
        public static object Create(string clsid)
        {
            Guid id = new Guid(clsid);
            Type type = PluginAssembly.GetTypes().First(t => t.GUID == id && t.IsDefined(typeof(GuidAttribute), false));
            return Activator.CreateInstance(type);
        }
    }

    /// <summary>
    /// The host's property bag: named values kept in the order they were first written.
    /// </summary>
    public class PropertyBag : ISMSItemPropertyBag
    {
        private readonly List<KeyValuePair<string, object>> m_values = new List<KeyValuePair<string, object>>();
        public int Count => m_values.Count;
        public string this[int index] => m_values[index].Key;
        public object get_PropertyValue(int index) => m_values[index].Value;
        public object Read(string name) => m_values.FirstOrDefault(x => x.Key == name).Value;

        public void Write(string name, object value)
        {
            m_values.RemoveAll(x => x.Key == name);
            m_values.Add(new KeyValuePair<string, object>(name, value));
        }
    }

    /// <summary>
    /// The host's alarm sink: records and prints each alarm a txn provider raises.
    /// </summary>
    public class AlarmSink : IDeviceAlarmProvider
    {
        private readonly System.IO.TextWriter m_output;
        public readonly List<IAlarmsInfo3> Alarms = new List<IAlarmsInfo3>();

        public AlarmSink(System.IO.TextWriter output)
        {
            m_output = output;
        }

        public void RaiseDeviceAlarm(IAlarmsInfo alarmsInfo)
        {
            IAlarmsInfo3 alarm = (IAlarmsInfo3)alarmsInfo;
            lock (Alarms) Alarms.Add(alarm);
            m_output.WriteLine("alarm {0} {1} channel {2} at {3:s}Z {4}", alarm.alarmType, alarm.deviceType, alarm.channelNumber, alarm.dateTimeofTxnInUTC, alarm.AdditionalDisplayText.Replace(Environment.NewLine, " | "));
        }
    }

    /// <summary>
    /// The host's side of an object type's properties, filled by the plug-in.
    /// </summary>
    public class PluginProperties : IPluginProperties
    {
        public string CategoryGUID { get; set; }
        public string CoClassGUID { get; set; }
        public string DisplayText { get; set; }
        public string ServerCoClassGUID { get; set; }
    }
}

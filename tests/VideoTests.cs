using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RtspPlayer;
using SymCamera;
using SymVideo;
using WaveVMSApi;
using Xunit;
using static WaveServerFixture;

[Collection("wave")]
public class VideoTests
{
    /// <summary>A VideoControl shown in a window, its camera set as the host sets it.</summary>
    static void WithVideo(bool setCamera, Action<Control> action)
    {
        // The camera is created from a freshly connected server using the brace-trimmed ID, the
        // same form the server reports channels in.
        object camera = setCamera ? SymmetryHost.Program.CreateCamera(SymmetryHost.Program.ConnectServer(Host5, User5, Password5), Ptz.Trim('{', '}')) : null;
        Control video = SymmetryHost.Program.CreateVideoControl();
        using (Form form = new Form())
        {
            form.Controls.Add(video);
            form.Show();
            // The form is shown and messages are pumped before the camera is assigned, so the
            // control already has its window when the camera arrives.
            Application.DoEvents();
            ((IVideo)video).Camera = camera;
            action(video);
            form.Close();
        }
    }

    /// <summary>
    /// Returns the text of the first child control containing "ERR" or "camera", or null when none
    /// does.
    /// </summary>
    static string Message(Control video) => video.Controls.Cast<Control>().Select(c => c.Text).FirstOrDefault(t => t.Contains("ERR") || t.Contains("camera"));

    static (DateTime start, long duration) FirstRecordedPeriod()
    {
        var system = new WaveSystemApiClient(Host5, User5, Password5, "Basic", "https");
        // Single requires the reply to hold exactly one entry for the camera; First then takes its
        // first listed period and throws if there is none.
        var period = system.getRecordedTimePeriods(Ptz, DateTime.Now.AddHours(-3), DateTime.Now, null).Response.reply.Single().periods.First();
        // Start milliseconds become a UTC DateTime, which is why the playback assertions compare
        // against ToUniversalTime.
        return (Utility.UtcMsToUtcDateTime(period.startTimeMs), period.durationMs);
    }

    [Fact]
    public void LiveVideoPlays()
    {
        WithVideo(true, video =>
        {
            ((IVideo)video).PlayLive();
            Assert.True(((IVideo)video).IsVideoInitialised());
            Assert.False(((IVideoState)video).IsVideoPaused);
            Assert.InRange(((IVideo)video).GetFrameTime(), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
        });
    }

    [Fact]
    public void PlaybackFollowsTheTimelinePauseAndSpeed()
    {
        DateTime start = FirstRecordedPeriod().start.AddMinutes(1);
        WithVideo(true, video =>
        {
            ((IRecordedVideo)video).PlayRecorded(start, start.AddMinutes(5));
            // The frame time may trail the requested start by one second or lead it by up to five.
            Assert.InRange(((IVideo)video).GetFrameTime().ToUniversalTime(), start.AddSeconds(-1), start.AddSeconds(5));
            ((ITimelineIntegration)video).AdjustTimeFrame(start.AddMinutes(2), true);
            Assert.InRange(((IVideo)video).GetFrameTime().ToUniversalTime(), start.AddMinutes(2).AddSeconds(-1), start.AddMinutes(2).AddSeconds(5));

            ((IVideo)video).Pause();
            Assert.True(((IVideoState)video).IsVideoPaused);
            DateTime paused = ((IVideo)video).GetFrameTime();
            // Sleeping over a second would make any advance of the frame time visible; while
            // paused it must stay exactly equal.
            Thread.Sleep(1100);
            Assert.Equal(paused, ((IVideo)video).GetFrameTime());
            ((IVideo)video).Resume();
            Assert.False(((IVideoState)video).IsVideoPaused);
            Assert.InRange(((IVideo)video).GetFrameTime(), paused, paused.AddSeconds(5));

            ((IVideoPlayback)video).IncreaseSpeed();
            ((IVideoPlayback)video).IncreaseSpeed();
            // Two increases reaching 3 and one decrease giving 2 show the speed moves one step per
            // call from a start of 1.
            Assert.Equal(3, ((IVideoPlayback)video).PlaybackSpeed);
            Assert.InRange(((IVideo)video).GetFrameTime(), paused, paused.AddSeconds(5));
            ((IVideoPlayback)video).DecreaseSpeed();
            Assert.Equal(2, ((IVideoPlayback)video).PlaybackSpeed);

            ((IRecordedVideo)video).PlayRecorded(start.AddMinutes(3), start.AddMinutes(5));
            Assert.InRange(((IVideo)video).GetFrameTime().ToUniversalTime(), start.AddMinutes(3).AddSeconds(-1), start.AddMinutes(3).AddSeconds(5));
        });
    }

    [Fact]
    public void AudioListensAndMutes()
    {
        WithVideo(true, video =>
        {
            IAudio audio = (IAudio)video;
            ((IVideo)video).PlayLive();
            audio.ListenToAudio();
            Assert.True(audio.IsAudio());
            Assert.False(audio.IsMuted());
            audio.MuteAudio();
            Assert.True(audio.IsMuted());
        });
    }

    [Fact]
    public void ExportWritesTheRecordedRangeOrReportsTheFailure()
    {
        DateTime start = FirstRecordedPeriod().start.AddMinutes(1);
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        WithVideo(true, video =>
        {
            IExportVideo export = (IExportVideo)video;
            export.ExportVideo(start, start.AddSeconds(30), folder);
            // Export completes asynchronously, so Eventually polls for up to five seconds before
            // the result flags are read.
            Assert.True(Eventually(() => export.ExportCompleted));
            Assert.True(export.ExportSuccessful);
            // Exactly one file matching the camera's display name and the mkv extension must be in
            // the folder; none, or a second one, makes Single throw.
            Assert.Equal(4 + 30000, new FileInfo(Directory.GetFiles(folder, "Entrance PTZ_*.mkv").Single()).Length);

            // Exporting into a folder that was never created must still complete, but reported as
            // unsuccessful and with a message.
            export.ExportVideo(start, start.AddSeconds(30), Path.Combine(folder, "missing"));
            Assert.True(Eventually(() => export.ExportCompleted));
            Assert.False(export.ExportSuccessful);
            Assert.NotEmpty(export.ExportMessage);
        });
    }

    [Fact]
    public void WithoutACameraNothingPlays()
    {
        WithVideo(false, video =>
        {
            ((IVideo)video).PlayLive();
            Assert.Equal("The camera is not set", Message(video));
            // Without a camera, PlayLive leaves the control paused and shows the message instead.
            Assert.True(((IVideoState)video).IsVideoPaused);
        });
    }

    [Fact]
    public void ProxyDrivesThePlayerThroughTheLoadedLibrary()
    {
        using (var proxy = new RtspPlayerProxy())
        {
            Assert.True(proxy.PlayerCreate(null, IntPtr.Zero));
            proxy.ConnectionInfo_Set("localhost", 17001, 17001, User5, Password5, "/" + Ptz.Trim('{', '}'));
            Assert.Equal(XPlayerManagerError.ERR_SUCCESS, proxy.Connect());
            Assert.Equal(XPlayerManagerError.ERR_SUCCESS, proxy.LiveOpen());
            Assert.True(proxy.IsPlaying());
            Assert.InRange(proxy.GetPlayTime().Value, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
            DateTime recorded = DateTime.Now.AddHours(-1);
            // Live media is closed before playback opens on the same connection.
            proxy.MediaClose();
            Assert.Equal(XPlayerManagerError.ERR_SUCCESS, proxy.Playback_Open(recorded));
            Assert.Equal(XPlayerManagerError.ERR_SUCCESS, proxy.Playback_Pause());
            Assert.False(proxy.IsPlaying());
            // Once paused, the player no longer counts as playing, and its time sits within a
            // second of the opened time; the seek then moves it ten minutes back.
            Assert.InRange(proxy.GetPlayTime().Value, recorded.AddSeconds(-1), recorded.AddSeconds(1));
            Assert.Equal(XPlayerManagerError.ERR_SUCCESS, proxy.Playback_Seek(recorded.AddMinutes(-10)));
            Assert.InRange(proxy.GetPlayTime().Value, recorded.AddMinutes(-10).AddSeconds(-1), recorded.AddMinutes(-10).AddSeconds(1));
            proxy.Disconnect();
            // After disconnecting, port 1 on localhost with empty credentials must fail with
            // ERR_NOT_CONNECT.
            proxy.ConnectionInfo_Set("localhost", 1, 1, "", "", "/");
            Assert.Equal(XPlayerManagerError.ERR_NOT_CONNECT, proxy.Connect());
        }
    }
}

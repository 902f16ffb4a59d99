// Example of the WaveVMSApi library: one verb for each of its jobs, printing what the server
// answers.
// Usage: WaveApiExample <host:port> <user> <password> identity|devices|layouts|servers|events|ptz [cameraId]
using System;
using System.Linq;
using WaveVMSApi;

namespace WaveApiExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Fewer than four arguments print the usage and exit with 2, the same code as an
            // unknown verb. After any verb runs, the program returns 0 whatever the server
            // answered.
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: WaveApiExample <host:port> <user> <password> identity|devices|layouts|servers|events|ptz [cameraId]");
                return 2;
            }
            string host = args[0], user = args[1], password = args[2], verb = args[3];

            // The server's version decides the authorization: 4.x takes Basic, later ones a session token.
            WaveResult home = new WaveRESTClient(host, user, password, "Bearer", "https").getWebHome();
            Print("home", home);
            // The version is read from the Server header of the home reply; the first client
            // exists only to fetch that header.
            string version = Utility.GetVersionFromHeaderServer(home.Server);
            string authType = version.StartsWith("4.") ? "Basic" : "Bearer";
            // All three clients share this parsed version, and the REST client's MakeUriPath
            // chooses API v1 or v2 from its minor part.
            var rest = new WaveRESTClient(host, user, password, authType, "https") { Version = Utility.GetVersionFromVersionString(version) };
            var api = new WaveServerAPIClient(host, user, password, authType, "https") { Version = rest.Version };
            var system = new WaveSystemApiClient(host, user, password, authType, "https") { Version = rest.Version };
            // Each client keeps its own Session, so each one signs in separately; with Basic, no
            // session is created.
            if (authType == "Bearer")
            {
                Print("session", rest.GetCreateSessionTokenClient());
                api.GetSessionTokenClient();
                system.GetSessionTokenClient();
            }
            string camera = args.Length > 4 ? args[4] : null;

            switch (verb)
            {
                case "identity":
                    Print("nonce", api.getNonce());
                    Print("ping", api.getPing());
                    Print("time", api.getTime());
                    Print("systemSettings", api.getSystemSettings());
                    break;
                case "devices":
                    GetDeviceRecordsResult devices = rest.getDeviceRecords();
                    Print("devices", devices);
                    // Without a camera argument, the first listed device is used, and with no
                    // devices the value stays null.
                    camera = camera ?? devices.Devices?.FirstOrDefault()?.id;
                    Print("device", rest.getDeviceRecord(camera));
                    // Recording is switched on, the record is read again to show the change, and
                    // then recording is switched off.
                    Print("recording on", rest.CameraRecordingEnable(camera, true));
                    Print("device", rest.getDeviceRecord(camera));
                    Print("recording off", rest.CameraRecordingEnable(camera, false));
                    Print("cameras (ec2)", api.getCamerasEx(""));
                    break;
                case "layouts":
                    // The layout is created, read back, listed, deleted and listed again; if
                    // creation fails, its id is null for every later call.
                    GetLayoutRecordResult created = rest.CreateLayoutRecord(new CreateLayoutDto { name = "Example layout" });
                    Print("created", created);
                    Print("layout", rest.getLayoutRecord(created.Response?.id));
                    Print("layouts", rest.getLayoutRecords());
                    Print("deleted", rest.DeleteLayoutRecord(created.Response?.id));
                    Print("layouts", rest.getLayoutRecords());
                    break;
                case "servers":
                    Print("servers", rest.getServerRecords());
                    // Without a camera, the bookmark query gets "*".
                    Print("bookmarks", rest.getBookmarkRecords(camera ?? "*"));
                    Print("licenses", rest.getLicenses());
                    break;
                case "events":
                    // Format "s" gives sortable text without a zone, and the appended Z marks it
                    // as UTC, which matches DateTime.UtcNow.
                    Print("createEvent (GET)", api.getCreateEventAsync(new CreateEventRequest { caption = "Example", description = "GET event", timestamp = DateTime.UtcNow.ToString("s") + "Z" }).Result);
                    Print("createEvent (POST)", api.postCreateEvent(new CreateEventRequest { caption = "Example", description = "POST event", timestamp = DateTime.UtcNow.ToString("s") + "Z" }));
                    // The window runs from an hour back to a minute ahead, so the events just
                    // created fall inside it.
                    Print("event log", api.getEvents(DateTime.Now.AddHours(-1), DateTime.Now.AddMinutes(1)));
                    // A limit of 0 leaves out the limit parameter, and the null filters leave out
                    // the event and action types.
                    Print("ec2 events", system.getEventsAsync(DateTime.Now.AddHours(-1), DateTime.Now.AddMinutes(1), camera, null, null, null, 0).Result);
                    Print("event rules", system.getEventRules(""));
                    // The per-camera calls run only when a camera was given.
                    if (camera != null)
                    {
                        Print("recorded periods", system.getRecordedTimePeriods(camera, DateTime.Now.AddHours(-3), DateTime.Now, null));
                        Print("recording on (ec2)", system.CameraRecordingEnableAsync(camera, true).Result);
                    }
                    break;
                case "ptz":
                    // Braces are stripped, so {abc} becomes abc, and no camera gives an empty id.
                    string id = (camera ?? "").Trim('{', '}');
                    Print("move", api.ContinuousMovePtz(id, 0.5, -0.5, 0));
                    Print("move (POST)", api.postContinuousMovePtz(id, 0, 0, 0));
                    Print("focus", api.ContinuousFocusPtz(id, 0.5));
                    Print("focus (POST)", api.postContinuousFocusPtz(id, 0));
                    Print("absolute move", api.AbsoluteDeviceMovePtz(id, 10, 20, 1, 0.5));
                    // Every preset call reuses the id p-example, so they all act on the one preset
                    // created here, and the sequence ends by removing it.
                    Print("create preset", api.CreatePresetPtz(id, "p-example", "Example"));
                    Print("update preset", api.UpdatePresetPtz(id, "p-example", "Example 2"));
                    Print("presets", api.GetPresetsPtz(id));
                    Print("activate preset", api.ActivatePresetPtz(id, "p-example", 1));
                    Print("remove preset", api.RemovePresetPtz(id, "p-example"));
                    Print("tours", api.GetToursPtz(id));
                    // The tours are fetched a second time, and the first tour's id is activated,
                    // or null when there are no tours.
                    Print("activate tour", api.ActivateTourPtz(id, api.GetToursPtz(id).Response?.reply?.FirstOrDefault()?.id));
                    break;
                default:
                    Console.Error.WriteLine("unknown verb " + verb);
                    return 2;
            }
            return 0;
        }

        static void Print(string what, object result)
        {
            // Every result is printed as JSON, so errors show in the output rather than in the
            // exit code.
            Console.WriteLine(what + ": " + Utility.ToJson(result));
        }
    }
}

/*
 * Declares the shapes of the REST record calls' replies and request bodies for devices, servers,
 * layouts, bookmarks, licenses and sessions. Single-record results carry one Response, and list
 * results carry an array under a named property. Every *Result inherits the error code, message
 * and Server header of WaveResultBase. A created session's UserSessionDto becomes the client's
 * Session, which then feeds its Authorization header.
 */
namespace WaveVMSApi
{
    // Results of the REST calls of WaveRESTClient and the records they carry.

    public class GetDeviceRecordResult : WaveResultBase
    {
        public GetDeviceRecordResponse Response { get; set; }
    }

    public class GetDeviceRecordsResult : WaveResultBase
    {
        /// <summary>
        /// A list call fills this array instead of a single Response; the example reads it with ?.
        /// and takes the first id as its fallback camera.
        /// </summary>
        public GetDeviceRecordResponse[] Devices { get; set; }
    }

    public class GetDeviceRecordResponse
    {
        public string id { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        public string vendor { get; set; }
        public string model { get; set; }
        public string url { get; set; }
        public GetDeviceRecordOptions options { get; set; }
        public GetDeviceRecordParameters parameters { get; set; }
    }

    public class GetDeviceRecordOptions
    {
        public bool isAudioEnabled { get; set; }
    }

    public class GetDeviceRecordParameters
    {
        /// <summary>
        /// Read as PTZCapability, a value of 5 means CONTINUOUS_PAN_CAP together with
        /// CONTINUOUS_ZOOM_CAP.
        /// </summary>
        public int ptzCapabilities { get; set; }
        /// <summary>
        /// Typed as object because its JSON shape isn't fixed here, so it keeps whatever the
        /// deserializer produces.
        /// </summary>
        public object ptzActiveObject { get; set; }
    }

    public class DeviceRecordResult : WaveResultBase
    {
        public DeviceRecordResponseData Response { get; set; }
    }

    /// <summary>
    /// Fields of a device PATCH, each left out when blank. Plain values are sent quoted; group,
    /// credentials, parameters, options, schedule, motion and isLicenseUsed must hold JSON text.
    /// </summary>
    public class DeviceRecordData
    {
        public string physicalId { get; set; }
        public string url { get; set; }
        public string typeId { get; set; }
        public string name { get; set; }
        public string mac { get; set; }
        public string serverId { get; set; }
        /// <summary>
        /// A plain field, so it is sent quoted: "true" here goes out as a JSON string, whereas
        /// isLicenseUsed holding true goes out as the literal.
        /// </summary>
        public string isManuallyAdded { get; set; }
        public string group { get; set; }
        public string credentials { get; set; }
        public string parameters { get; set; }
        public string logicalId { get; set; }
        public string options { get; set; }
        public string schedule { get; set; }
        public string motion { get; set; }
        public string status { get; set; }
        public string isLicenseUsed { get; set; }
        public string backupQuality { get; set; }
    }

    public class DeviceRecordResponseData
    {
        public string id { get; set; }
        public string name { get; set; }
        public string status { get; set; }
    }

    public class GetServerRecordResult : WaveResultBase
    {
        public GetServerRecordResponse Response { get; set; }
    }

    public class GetServerRecordsResult : WaveResultBase
    {
        public GetServerRecordResponse[] Servers { get; set; }
    }

    public class GetServerRecordResponse
    {
        public string id { get; set; }
        public string name { get; set; }
        public string url { get; set; }
        public string version { get; set; }
        public string status { get; set; }
    }

    public class GetLayoutRecordResult : WaveResultBase
    {
        public GetLayoutRecordResponse Response { get; set; }
    }

    public class GetLayoutRecordsResult : WaveResultBase
    {
        public GetLayoutRecordResponse[] Layouts { get; set; }
    }

    public class GetLayoutRecordResponse
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class CreateLayoutDto
    {
        /// <summary>
        /// Only the name is sent and the server assigns the id, which the example reads from
        /// GetLayoutRecordResult.Response to fetch and delete the layout.
        /// </summary>
        public string name { get; set; }
    }

    public class GetBookmarkRecordResponse
    {
        public string id { get; set; }
        public string deviceId { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// A bookmark covers startTimeMs to startTimeMs + durationMs, the same arithmetic as a
        /// recorded period.
        /// </summary>
        public long startTimeMs { get; set; }
        public long durationMs { get; set; }
    }

    public class GetLicensesResult : WaveResultBase
    {
        public GetLicensesData[] Licenses { get; set; }
    }

    public class GetLicensesData
    {
        public string key { get; set; }
        public string name { get; set; }
        public int channels { get; set; }
    }

    public class CreateSessionResult : WaveResultBase
    {
        /// <summary>
        /// Null after a failed sign-in. SessionToken then keeps the earlier Session, or hands back
        /// an empty token when no session exists.
        /// </summary>
        public UserSessionDto Response { get; set; }
    }

    public class CreateSessionRequestDto
    {
        public string username { get; set; }
        public string password { get; set; }
        public bool setCookie { get; set; }
    }

    public class UserSessionDto
    {
        /// <summary>
        /// Reaches Utility.GetAuthorizationParam through the client's Session whenever the
        /// Authorization header is built.
        /// </summary>
        public string token { get; set; }
        public string username { get; set; }
    }
}

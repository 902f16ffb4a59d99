using System;

namespace WaveVMSApi
{
    // Results of the api/* and ec2/* calls; each body carries the server's error and errorString.

    public class getNonceResult : WaveResultBase
    {
        public getNonceResponse Response { get; set; }
    }

    public class getNonceResponse : WaveResponse
    {
        public getNonceDto reply { get; set; }
    }

    public class getNonceDto
    {
        public string realm { get; set; }
        public string nonce { get; set; }
    }

    public class getPingResult : WaveResultBase
    {
        public getPingResponse Response { get; set; }
    }

    public class getPingResponse : WaveResponse
    {
        public getPingDto reply { get; set; }
    }

    public class getPingDto
    {
        public string moduleGuid { get; set; }
        public string localSystemId { get; set; }
    }

    public class getTimeResult : WaveResultBase
    {
        public getTimeResponse Response { get; set; }
    }

    public class getTimeResponse : WaveResponse
    {
        public getTimeDto reply { get; set; }
    }

    public class getTimeDto
    {
        public string timeZoneId { get; set; }
        public long timezoneOffset { get; set; }
        public long utcTime { get; set; }
    }

    public class getSystemSettingsResult : WaveResultBase
    {
        public getSystemSettingsResponse Response { get; set; }
    }

    public class getSystemSettingsResponse : WaveResponse
    {
        public getSystemSettingsDto reply { get; set; }
    }

    public class getSystemSettingsDto
    {
        public string systemName { get; set; }
        /// <summary>
        /// Setting values arrive as strings keyed by setting name, so convert them wherever a
        /// number or a flag is needed.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> settings { get; set; }
    }

    public class GetPresetsPtzResult : WaveResultBase
    {
        public GetPresetsPtzResponse Response { get; set; }
    }

    public class GetPresetsPtzResponse : WaveResponse
    {
        /// <summary>
        /// reply is a bare array of presets, and each preset's id is the value the preset commands
        /// send as presetId.
        /// </summary>
        public GetPresetPtzDto[] reply { get; set; }
    }

    public class GetPresetPtzDto
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class getCameraExDto
    {
        public string id { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        public string vendor { get; set; }
        public string model { get; set; }
        public getCameraEx_Addparam[] addParams { get; set; }
    }

    /// <summary>
    /// Filters of the api/getEvents log query.
    /// </summary>
    public class getEventsAPIRequest
    {
        public DateTime? dtFrom { get; set; }
        public DateTime? dtTo { get; set; }
        public string cameraId { get; set; }
        public enumEventType? event_type { get; set; }
        public enumEventActionType? action_type { get; set; }
        public string brule_id { get; set; }
        public bool? eventsOnly { get; set; }
    }

    public class getEventsAPIResult : WaveResultBase
    {
        public getEventsAPIResponse Response { get; set; }
    }

    public class getEventsAPIResponse : WaveResponse
    {
        public getEventDto[] reply { get; set; }
    }

    public class getEventsEC2Result : WaveResultBase
    {
        /// <summary>
        /// Reuses the api/getEvents body type, so the ec2 log parses into the same getEventDto
        /// items; after a failed request no body is read and Response stays null.
        /// </summary>
        public getEventsAPIResponse Response { get; set; }
    }

    /// <summary>
    /// One event of the log: its action and the event's parameters.
    /// </summary>
    public class getEventDto
    {
        public string actionType { get; set; }
        public string businessRuleId { get; set; }
        public getEventParamsDto eventParams { get; set; }
    }

    public class getEventParamsDto
    {
        public string eventType { get; set; }
        public string eventTimestampUsec { get; set; }
        public string eventResourceId { get; set; }
        public string caption { get; set; }
        public string description { get; set; }
        public string inputPortId { get; set; }
        public EventAttribute[] attributes { get; set; }
    }

    public class EventAttribute
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class getEventRulesResult : WaveResultBase
    {
        /// <summary>
        /// The ec2 rules reply is a bare JSON array, so there is no reply layer, and Error reflects
        /// only what happened to the request itself.
        /// </summary>
        public getEventRuleDto[] Response { get; set; }
    }

    public class getEventRuleDto
    {
        public string id { get; set; }
        public string eventType { get; set; }
        public string[] eventResourceIds { get; set; }
        public string eventCondition { get; set; }
        public string actionType { get; set; }
    }

    public class getRecordedTimePeriodsResult : WaveResultBase
    {
        public getRecordedTimePeriodsResponse Response { get; set; }
    }

    public class getRecordedTimePeriodsResponse : WaveResponse
    {
        public getRecordedTimePeriodsDto[] reply { get; set; }
    }

    public class getRecordedTimePeriodsDto
    {
        public string guid { get; set; }
        /// <summary>
        /// Each period ends at startTimeMs + durationMs: a start of 60000 with a duration of 5000
        /// ends at 65000.
        /// </summary>
        public RecordedTimePeriod[] periods { get; set; }
    }

    public class RecordedTimePeriod
    {
        public long startTimeMs { get; set; }
        public long durationMs { get; set; }
    }

    /// <summary>
    /// Event types under the names the server reports them by; 0 means every type.
    /// </summary>
    public enum enumEventType
    {
        /// <summary>
        /// getEventsAsync leaves out event_type when the value is 0, so undefinedEvent must stay 0;
        /// members are sent by name through ToString, so renaming one changes the query text.
        /// </summary>
        undefinedEvent = 0,
        cameraMotionEvent,
        cameraMotion,
        cameraMotionStarted,
        cameraInputEvent,
        cameraDisconnect,
        cameraIpConflict,
        networkIssue,
        networkConnectionLostEvent,
        storageFailure,
        storageFailureEvent,
        serverStartEvent,
        softwareTriggerEvent,
        analyticsEvent,
        analyticsSdkEvent,
        analyticsSdkObjectDetected,
        userDefinedEvent,
    }

    /// <summary>
    /// Action types of the event log; 0 means every action.
    /// </summary>
    public enum enumEventActionType
    {
        /// <summary>
        /// getEventsAsync drops action_type for 0, and this is the only member, so another filter
        /// needs a cast number, which ToString then sends as digits.
        /// </summary>
        undefinedAction = 0,
    }

    /// <summary>
    /// Bits combine: a value of 13 is 0x1 | 0x4 | 0x8, that is CONTINUOUS_PAN_CAP,
    /// CONTINUOUS_ZOOM_CAP and CONTINUOUS_FOCUS_CAP.
    /// </summary>
    [Flags]
    public enum PTZCapability
    {
        NO_PTZ_CAP = 0,
        CONTINUOUS_PAN_CAP = 0x1,
        CONTINUOUS_TILT_CAP = 0x2,
        /// <summary>
        /// Has value 3, so HasFlag(CONTINUOUS_PAN_TILT_CAP) is true only when both the pan bit and
        /// the tilt bit are set.
        /// </summary>
        CONTINUOUS_PAN_TILT_CAP = CONTINUOUS_PAN_CAP | CONTINUOUS_TILT_CAP,
        CONTINUOUS_ZOOM_CAP = 0x4,
        CONTINUOUS_FOCUS_CAP = 0x8,
        PRESETS_DEPRECATED_CAP = 0x10,
    }
}

/*
 * Models a nested tree of group descriptors: Groupdescriptors holds eleven properties, each of its
 * own type carrying an id, a name and an array of scope objects. Every scope type wraps only an
 * engineId string. The group types share one shape but are separate classes with no common base
 * class or interface beyond object, so code that treats them alike must handle each type on its
 * own or copy values between them.
 */
namespace WaveVMSApi
{
    /// <summary>
    /// Any of the eleven properties may be null when not set, so check each one before reading its
    /// id or scopes.
    /// </summary>
    public class Groupdescriptors
    {
        public NxElmebexAudioevents nxhanwhaAudioEvents { get; set; }
        public NxElmebexObjectdetection nxhanwhaObjectDetection { get; set; }
        public NxElmebexQueue nxhanwhaQueue { get; set; }
        public NxElmebexSdcardevents nxhanwhaSDCardEvents { get; set; }
        public NxElmebexSimpleevents nxhanwhaSimpleEvents { get; set; }
        public NxElmebexTemperatureevents nxhanwhaTemperatureEvents { get; set; }
        public NxElmebexVideoanalytics nxhanwhaVideoAnalytics { get; set; }
        public NxElmebexFensafenroadaievents nxhanwhaFensafenRoadAIEvents { get; set; }
        public NxHikvisionLPR nxhikvisionLPR { get; set; }
        public NxHikvisionThermalgroup nxhikvisionThermalGroup { get; set; }
        public NxStubSoundrelated nxstubsoundRelated { get; set; }
    }

    public class NxElmebexAudioevents
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// The scopes array and each element in it may be null, and each element carries one
        /// engineId string.
        /// </summary>
        public Scope129[] scopes { get; set; }
    }

    /// <summary>
    /// Scope129 through Scope139 pair one-to-one with the eleven group types, in declaration order.
    /// </summary>
    public class Scope129
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// The scopes here are Scope130, not Scope129, even though both hold only engineId, so an array
    /// of one type cannot be assigned to the other.
    /// </summary>
    public class NxElmebexObjectdetection
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope130[] scopes { get; set; }
    }

    public class Scope130
    {
        public string engineId { get; set; }
    }

    public class NxElmebexQueue
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope131[] scopes { get; set; }
    }

    public class Scope131
    {
        public string engineId { get; set; }
    }

    public class NxElmebexSdcardevents
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope132[] scopes { get; set; }
    }

    public class Scope132
    {
        public string engineId { get; set; }
    }

    public class NxElmebexSimpleevents
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope133[] scopes { get; set; }
    }

    public class Scope133
    {
        public string engineId { get; set; }
    }

    public class NxElmebexTemperatureevents
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope134[] scopes { get; set; }
    }

    public class Scope134
    {
        public string engineId { get; set; }
    }

    public class NxElmebexVideoanalytics
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope135[] scopes { get; set; }
    }

    public class Scope135
    {
        public string engineId { get; set; }
    }

    public class NxElmebexFensafenroadaievents
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope136[] scopes { get; set; }
    }

    public class Scope136
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Same id, name and scopes shape as the other group types, with Scope137 elements.
    /// </summary>
    public class NxHikvisionLPR
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope137[] scopes { get; set; }
    }

    public class Scope137
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionThermalgroup
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope138[] scopes { get; set; }
    }

    public class Scope138
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Last of the group types, and its scopes array uses Scope139.
    /// </summary>
    public class NxStubSoundrelated
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope139[] scopes { get; set; }
    }

    public class Scope139
    {
        public string engineId { get; set; }
    }
}

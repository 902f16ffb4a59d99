/*
 * Holds the shapes of analytics event types as plain property containers, with no logic,
 * validation or constructors. Each event class exposes string id and name plus a scopes array
 * whose element type is a scope class used by that event class alone. Some event classes also
 * carry a string flags and a bool hasEverBeenSupported, and each scope class has engineId, with
 * groupId present on only some of them. Nothing here checks values, so any property may stay null,
 * or false for the bool, when left unset.
 */
namespace WaveVMSApi {
    /// <summary>
    /// The widest event shape here, with flags, hasEverBeenSupported, id, name and scopes. With no
    /// constructor, a new instance starts with every string and the scopes array null and the bool
    /// false, so code reading an instance must cope with each of those defaults.
    /// </summary>
    public class NxElmebexFacemaskdetection
    {
        /// <summary>
        /// Stored as raw text with no parsing or splitting in this class; whatever string is
        /// assigned is kept exactly, and null stays null.
        /// </summary>
        public string flags { get; set; }
        /// <summary>
        /// A plain bool defaults to false, so an instance whose value was never set looks the same
        /// as one explicitly set to false; nothing here can tell the two apart.
        /// </summary>
        public bool hasEverBeenSupported { get; set; }
        /// <summary>
        /// Nothing enforces uniqueness, format or non-null for id or name; two instances may carry
        /// the same id.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Typed to Scope42 alone, so an array of any other scope class cannot be assigned here
        /// even though several share the same members. Null and an empty array are distinct states:
        /// null means never set, while an empty array was set with no entries.
        /// </summary>
        public Scope42[] scopes { get; set; }
    }

    /// <summary>
    /// Both members are free strings with no link checked between engineId and groupId; either may
    /// be null on its own, so a scope can name an engine without a group.
    /// </summary>
    public class Scope42
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexFogdetection
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope43[] scopes { get; set; }
    }

    /// <summary>
    /// Has the same two members as Scope42 but is a separate type with no inheritance or conversion
    /// between them; moving data from one to the other means copying engineId and groupId by hand.
    /// </summary>
    public class Scope43
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Same shape as the two event classes above, but its scope type below carries engineId only,
    /// so this event has no place to hold a group for each scope.
    /// </summary>
    public class NxElmebexMotiondetection
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope44[] scopes { get; set; }
    }

    /// <summary>
    /// Only engineId; any group identifier that comes with the data for this event has no property
    /// to land in and is lost here.
    /// </summary>
    public class Scope44
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Unlike its neighbours this class has no hasEverBeenSupported member, so callers wanting that
    /// flag for this event cannot read it from an instance of this type.
    /// </summary>
    public class NxElmebexObjecttrackingBestshot
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope45[] scopes { get; set; }
    }

    /// <summary>
    /// Scope for the event above, limited to engineId in the same way as Scope44.
    /// </summary>
    public class Scope45
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// The Queue classes from here through Queue3LevelMedium all share the five-member shape, each
    /// with its own scope class holding engineId and groupId.
    /// </summary>
    public class NxElmebexQueue1LevelHigh
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope46[] scopes { get; set; }
    }

    public class Scope46
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexQueue1LevelMedium
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope47[] scopes { get; set; }
    }

    public class Scope47
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Its scopes array takes Scope48 only; even though Scope46 through Scope51 carry identical
    /// members, arrays of them are not interchangeable across these Queue classes.
    /// </summary>
    public class NxElmebexQueue2LevelHigh
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope48[] scopes { get; set; }
    }

    public class Scope48
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexQueue2LevelMedium
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope49[] scopes { get; set; }
    }

    public class Scope49
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexQueue3LevelHigh
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope50[] scopes { get; set; }
    }

    public class Scope50
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexQueue3LevelMedium
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope51[] scopes { get; set; }
    }

    public class Scope51
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// The four Sd classes starting here keep the full five-member shape and pair each with a
    /// two-member scope class, the same as the Queue classes above.
    /// </summary>
    public class NxElmebexSdfail
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope52[] scopes { get; set; }
    }

    public class Scope52
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexSdformat
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope53[] scopes { get; set; }
    }

    public class Scope53
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexSdfull
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope54[] scopes { get; set; }
    }

    public class Scope54
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexSdinsert
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope55[] scopes { get; set; }
    }

    public class Scope55
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Drops flags but keeps hasEverBeenSupported, the reverse of the class at 238; code that reads
    /// flags generically across event types gets no such member on this one.
    /// </summary>
    public class NxElmebexShockdetection
    {
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope56[] scopes { get; set; }
    }

    public class Scope56
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Same member set as the class above, with no flags, and a scope class holding engineId and
    /// groupId.
    /// </summary>
    public class NxElmebexTampering
    {
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope57[] scopes { get; set; }
    }

    public class Scope57
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Carries flags but not hasEverBeenSupported, so it is not shaped like the classes around it
    /// that hold both.
    /// </summary>
    public class NxElmebexTemperaturechangedetection
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope58[] scopes { get; set; }
    }

    public class Scope58
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// The Videoanalytics classes starting here mostly use the full five-member shape; the one at
    /// 297 leaves out flags.
    /// </summary>
    public class NxElmebexVideoanalyticsAppeardisappear
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope59[] scopes { get; set; }
    }

    public class Scope59
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexVideoanalyticsEntering
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope60[] scopes { get; set; }
    }

    public class Scope60
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexVideoanalyticsExiting
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope61[] scopes { get; set; }
    }

    public class Scope61
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Leaves out flags while keeping hasEverBeenSupported, unlike the Videoanalytics classes
    /// before and after it.
    /// </summary>
    public class NxElmebexVideoanalyticsIntrusion
    {
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope62[] scopes { get; set; }
    }

    public class Scope62
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexVideoanalyticsLoitering
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope63[] scopes { get; set; }
    }

    public class Scope63
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexVideoanalyticsPassing
    {
        public string flags { get; set; }
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope64[] scopes { get; set; }
    }

    public class Scope64
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// The four Trackingevent classes starting here share one shape: hasEverBeenSupported, id, name
    /// and scopes, with no flags, and each scope class holds engineId and groupId.
    /// </summary>
    public class NxElmebexTrackingeventFace
    {
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope65[] scopes { get; set; }
    }

    public class Scope65
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexTrackingeventLicenseplate
    {
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope66[] scopes { get; set; }
    }

    public class Scope66
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexTrackingeventPerson
    {
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope67[] scopes { get; set; }
    }

    public class Scope67
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxElmebexTrackingeventVehicle
    {
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope68[] scopes { get; set; }
    }

    public class Scope68
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// The narrowest event shape: only id, name and scopes, with neither flags nor
    /// hasEverBeenSupported, though its scope class still keeps groupId.
    /// </summary>
    public class NxElmebexTrackingeventFensafenroadaiVehicle
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope69[] scopes { get; set; }
    }

    public class Scope69
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// From here on no event class has hasEverBeenSupported; the numbered variants in this run
    /// carry flags and pair with two-member scope classes.
    /// </summary>
    public class NxHikvisionAlarm1thermal1
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope70[] scopes { get; set; }
    }

    public class Scope70
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionAlarm1thermal2
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope71[] scopes { get; set; }
    }

    public class Scope71
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionAlarm1thermal3
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope72[] scopes { get; set; }
    }

    public class Scope72
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionAlarm1thermal4
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope73[] scopes { get; set; }
    }

    public class Scope73
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// The variant ending in "any" uses a scope class with engineId only, while the numbered
    /// siblings above keep groupId, so a group value given for this variant has nowhere to go.
    /// </summary>
    public class NxHikvisionAlarm1thermalany
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope74[] scopes { get; set; }
    }

    public class Scope74
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Repeats the run above, four numbered variants with two-member scopes followed by an "any"
    /// variant with an engineId-only scope.
    /// </summary>
    public class NxHikvisionAlarm2thermal1
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope75[] scopes { get; set; }
    }

    public class Scope75
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionAlarm2thermal2
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope76[] scopes { get; set; }
    }

    public class Scope76
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionAlarm2thermal3
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope77[] scopes { get; set; }
    }

    public class Scope77
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionAlarm2thermal4
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope78[] scopes { get; set; }
    }

    public class Scope78
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Follows the same split as the class at 466: its scope class below holds engineId only.
    /// </summary>
    public class NxHikvisionAlarm2thermalany
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope79[] scopes { get; set; }
    }

    public class Scope79
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Starts a run of classes with flags, id, name and scopes whose scope classes each hold
    /// engineId only.
    /// </summary>
    public class NxHikvisionAttendedbaggage
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope80[] scopes { get; set; }
    }

    public class Scope80
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionAudioexception
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope81[] scopes { get; set; }
    }

    public class Scope81
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Has no flags, only id, name and scopes, and unlike most classes around it the scope class
    /// keeps groupId as well as engineId.
    /// </summary>
    public class NxHikvisionBlacklist
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope82[] scopes { get; set; }
    }

    public class Scope82
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Shares the flags, id, name and scopes shape of the class at 548, with a scope class holding
    /// engineId only.
    /// </summary>
    public class NxHikvisionDefocus
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope83[] scopes { get; set; }
    }

    public class Scope83
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionFace
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope84[] scopes { get; set; }
    }

    public class Scope84
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionLinedetect
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope85[] scopes { get; set; }
    }

    public class Scope85
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Each of the classes from here to 730 pairs flags, id, name and scopes with a scope class
    /// that holds only engineId.
    /// </summary>
    public class NxHikvisionMotion
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope86[] scopes { get; set; }
    }

    public class Scope86
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionRegionentrance
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope87[] scopes { get; set; }
    }

    public class Scope87
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionRegionexiting
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope88[] scopes { get; set; }
    }

    public class Scope88
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionScenechange
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope89[] scopes { get; set; }
    }

    public class Scope89
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionTamper
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope90[] scopes { get; set; }
    }

    public class Scope90
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionUnattendedbaggage
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope91[] scopes { get; set; }
    }

    public class Scope91
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionVehicle
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope92[] scopes { get; set; }
    }

    public class Scope92
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Same shape as the class at 574: no flags, and a scope class that keeps groupId.
    /// </summary>
    public class NxHikvisionWhitelist
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope93[] scopes { get; set; }
    }

    public class Scope93
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionFielddetection
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope94[] scopes { get; set; }
    }

    public class Scope94
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Resumes the engineId-only scope pattern with flags present, which runs through the class at
    /// 808.
    /// </summary>
    public class NxHikvisionGroup
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope95[] scopes { get; set; }
    }

    public class Scope95
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionLoitering
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope96[] scopes { get; set; }
    }

    public class Scope96
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Another class with id, name and scopes and no flags, whose scope class keeps engineId and
    /// groupId, like those at 574 and 717.
    /// </summary>
    public class NxHikvisionOtherlist
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope97[] scopes { get; set; }
    }

    public class Scope97
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    public class NxHikvisionParking
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope98[] scopes { get; set; }
    }

    public class Scope98
    {
        public string engineId { get; set; }
    }

    public class NxHikvisionRapidmove
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope99[] scopes { get; set; }
    }

    public class Scope99
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Last in this run of flags-bearing classes whose scope holds engineId only.
    /// </summary>
    public class NxHikvisionVideoloss
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope100[] scopes { get; set; }
    }

    public class Scope100
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Has only id, name and scopes, and its scope class holds engineId alone, so an instance has
    /// no flags or group data.
    /// </summary>
    public class NxSampleNewtrack
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope101[] scopes { get; set; }
    }

    public class Scope101
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Keeps id, name and scopes with no flags, and its scope class carries groupId alongside
    /// engineId.
    /// </summary>
    public class NxStubGunshot
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope102[] scopes { get; set; }
    }

    public class Scope102
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// The only class in this run of Stub classes with flags; its scope class holds engineId only.
    /// </summary>
    public class NxStubIntrusion
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope103[] scopes { get; set; }
    }

    public class Scope103
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Id, name and scopes only, with an engineId-only scope class; the class at 871 has the same
    /// shape.
    /// </summary>
    public class NxStubLinecrossing
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope104[] scopes { get; set; }
    }

    public class Scope104
    {
        public string engineId { get; set; }
    }

    public class NxStubLoitering
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope105[] scopes { get; set; }
    }

    public class Scope105
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Has flags and an engineId-only scope class, matching the class at 846.
    /// </summary>
    public class NxStubObjectinthearea
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope106[] scopes { get; set; }
    }

    public class Scope106
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Like the class at 833, it has no flags and its scope class carries groupId.
    /// </summary>
    public class NxStubSuspiciousnoise
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope107[] scopes { get; set; }
    }

    public class Scope107
    {
        public string engineId { get; set; }
        public string groupId { get; set; }
    }

    /// <summary>
    /// Flags, id, name and scopes, with a scope class that holds engineId only.
    /// </summary>
    public class NxSysCallrequest
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope108[] scopes { get; set; }
    }

    public class Scope108
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Id, name and scopes only; the classes here and at 934 have no flags and engineId-only scope
    /// classes.
    /// </summary>
    public class NxTextdataNewdata
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope109[] scopes { get; set; }
    }

    public class Scope109
    {
        public string engineId { get; set; }
    }

    public class NxTextdataNewtrack
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope110[] scopes { get; set; }
    }

    public class Scope110
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// The three classes from here to 972 share one shape: flags, id, name and scopes, each with an
    /// engineId-only scope class.
    /// </summary>
    public class NxVcaFd
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope111[] scopes { get; set; }
    }

    public class Scope111
    {
        public string engineId { get; set; }
    }

    public class NxVcaMd
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope112[] scopes { get; set; }
    }

    public class Scope112
    {
        public string engineId { get; set; }
    }

    public class NxVcaVca
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope113[] scopes { get; set; }
    }

    public class Scope113
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Flags, id, name and scopes with an engineId-only scope class; the two classes after it drop
    /// flags.
    /// </summary>
    public class UdpVideoaAbandonded
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope114[] scopes { get; set; }
    }

    public class Scope114
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// Id, name and scopes only, with a scope class holding engineId alone.
    /// </summary>
    public class UdpVideoaAppear
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope115[] scopes { get; set; }
    }

    public class Scope115
    {
        public string engineId { get; set; }
    }

    /// <summary>
    /// The last event class, shaped like the one at 998 with no flags, and its scopes array accepts
    /// only Scope116.
    /// </summary>
    public class UdpVideoaDirection
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope116[] scopes { get; set; }
    }

    /// <summary>
    /// Closes the run of scope classes: engineId only, and as with the others it is null until
    /// assigned.
    /// </summary>
    public class Scope116
    {
        public string engineId { get; set; }
    }

}

// Stand-in declarations of the Symmetry host's events API (not part of the product): the
// interfaces and enums that the plug-in uses and the first commit's EventsAPI.dll.cs doesn't
// hold, with only the members that are called or implemented. The enum values are this
// stand-in's own; the host's type library fixes the real ones.
using System;

namespace SymEvents
{
    public enum AlarmTypeEnum
    {
        ateNONE,
        ateMOTIONALARM,
        ateVIDEOSIGNALLOST,
        ateVIDEOSIGNALRESTORED,
        ateVIDEOSERVERONLINE,
        ateVIDEOSERVEROFFLINE,
        ateSTORAGEFAILURE,
        ateGENERALEVENT,
        ateANALYTICALARM,
        ateVIDEOTAMPER,
        ateLOITERING,
        ateOBJECTENTERAREA,
        ateOBJECTEXITAREA,
        ateTRIPWIRE,
        ateOBJECTPRESENCE,
    }

    public enum DeviceTypeEnum
    {
        dteCAMERA,
        dteVIDEO_SERVER,
    }

    public interface IDeviceTxnProvider
    {
        void CreateTxnProvider(object obj, IDeviceAlarmProvider deviceAlarmProvider);
    }

    public interface IImplementedAlarmTypes
    {
        ImplementedAlarmTypesCollection ImplementedAlarmTypeCollection { get; }
        bool RequireConfiguration { get; }
    }

    /// <summary>
    /// The collection as the host hands it out (the coclass of IImplementedAlarmTypesCollection).
    /// </summary>
    public interface ImplementedAlarmTypesCollection : IImplementedAlarmTypesCollection
    {
    }

    public interface IImplementedAlarmTypeInfo
    {
        AlarmTypeEnum ImplementedAlarmType { get; }
        bool Enabled { get; set; }
    }

    public interface IAlarmsInfo
    {
        AlarmTypeEnum alarmType { get; set; }
        int alarmSubID { get; set; }
        int channelNumber { get; set; }
        DateTime dateTimeofTxnInUTC { get; set; }
        DeviceTypeEnum deviceType { get; set; }
        object obj { get; set; }
    }

    public interface IAlarmsInfo2 : IAlarmsInfo
    {
        string AdditionalDisplayText { get; set; }
        bool ResetAlarm { get; set; }
    }

    public interface IAlarmsInfo3 : IAlarmsInfo2
    {
        string VideoChannel { get; set; }
        string AdditionalReference1 { get; set; }
        string AdditionalReference2 { get; set; }
    }
}

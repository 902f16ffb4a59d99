/*
 * A plain property bag implementing IAlarmsInfo3 that carries one alarm's details (type, device,
 * channel, time, display text and references) to whatever consumes it; nothing is validated or
 * computed.
 */
using SymEvents;
using System;

namespace QUARIRIA.ZallaRio
{
    public class AlarmInfo : IAlarmsInfo3
    {
        public string AdditionalDisplayText
        {
            get;
            set;
        }

        public bool ResetAlarm
        {
            get;
            set;
        }

        public string VideoChannel
        {
            get;
            set;
        }

        public AlarmInfo()
        {
            // ResetAlarm is the only property given a non-default starting value; every other
            // property stays null, zero or the enum's default until set.
            ResetAlarm = true;
        }

        public int alarmSubID
        {
            get;
            set;
        }

        public AlarmTypeEnum alarmType
        {
            get;
            set;
        }

        public int channelNumber { get; set; }

        public System.DateTime dateTimeofTxnInUTC
        {
            get;
            set;
        }

        public DeviceTypeEnum deviceType
        {
            get;
            set;
        }

        public object obj
        {
            get;
            set;
        }


        public string AdditionalReference1
        {
            get;
            set;
        }

        public string AdditionalReference2
        {
            get;
            set;
        }
    }
}

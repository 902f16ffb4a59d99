using System;
using System.Diagnostics;
using SymEvents;

namespace QUARIRIA.ZallaRio
{
    public class LorvibexSymEventGen
    {
        // Event provider onto which alarms are raised
        IDeviceAlarmProvider m_alarmProvider;

        public LorvibexSymEventGen(IDeviceAlarmProvider alarmProvider)
        {
            // grab a reference to the event provider
            m_alarmProvider = alarmProvider;
        }

        /// <summary>
        /// Exceptions from the provider are traced and swallowed, so a failed raise never reaches
        /// the caller and is visible only in the trace output.
        /// </summary>
        public void RaiseEvent(AlarmInfo alarm)
        {
            try
            {
                m_alarmProvider.RaiseDeviceAlarm(alarm);
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine("zalledor-log kevssymrais ex: " + ex.Message);
            }
        }
    }
}

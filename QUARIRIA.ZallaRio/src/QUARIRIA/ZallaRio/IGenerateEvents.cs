using SymEvents;

namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// Receives the alarms a server's event reading raises, to hand them on to the host.
    /// </summary>
    public interface IGenerateServerEvent
    {
        void GenerateSymmetryEvent(IAlarmsInfo2 alarmsInfo);
    }

    /// <summary>
    /// Receives the alarms a camera's event reading raises, to hand them on to the host.
    /// </summary>
    public interface IGenerateCameraEvent
    {
        void GenerateSymmetryEvent(IAlarmsInfo2 alarmsInfo);
    }

    /// <summary>
    /// What a Camera reads from its parent Server.
    /// </summary>
    public interface IGetDataFromServer
    {
        uint OfflineMonitorInterval { get; set; }
        void StartEventThread(IGenerateServerEvent deviceAlarmProvider);
    }

    /// <summary>
    /// The Camera's connection, online and monitoring settings.
    /// </summary>
    public interface IGetDataFromCamera
    {
        string IPAddress { get; set; }
        bool Offline { get; set; }
        string Password { get; set; }
        string Username { get; set; }
        bool UseOnlineConfiguration { get; set; }
        SymConfig.OnlineStatusEnum OnlineStatus { get; set; }
        uint OfflineMonitorInterval { get; set; }
        bool OfflineMonitoringEnabled { get; set; }
        void StartEventThread(IGenerateCameraEvent lorvibexEventObject);
    }
}

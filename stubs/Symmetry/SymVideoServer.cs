// Stand-in declarations of the Symmetry host's video-server type library (not part of the
// product), with only the members that the plug-in's Server implements and the plug-in calls.
using System;

namespace SymVideoServer
{
    public enum omState
    {
        omOFFLINE,
        omONLINE,
    }

    public interface IServer
    {
        void StartOnline();
        void StopOnline();
        void Refresh();
    }

    public interface IConnect
    {
        void Connect();
    }

    public interface IOfflineMonitoringState
    {
        omState OfflineMonitoringState { get; }
        void RefreshOfflineMonitoringState();
    }

    public interface IOfflineMonitoringStateProvider
    {
        bool OfflineMonitoringEnabled { get; set; }
        uint OfflineMonitorInterval { get; set; }
    }
}

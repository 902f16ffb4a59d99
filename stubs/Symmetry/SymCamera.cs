// Stand-in declarations of the Symmetry host's SymCamera type library (not part of the product):
// the interfaces and enums that the plug-in uses and the first commit's interop file doesn't
// hold, with only the members that are called or implemented.
using System;

namespace SymCamera
{
    public enum FocusDirectionEnum
    {
        PTZ_FOCUS_NEAR,
        PTZ_FOCUS_FAR,
    }

    public interface ICamera
    {
        string VideoClass { get; }
        string RecordedVideoClass { get; }
        bool SupportsRecordedVideo { get; }
        PTZSettings Focus { get; set; }
        PTZSettings PanTilt { get; set; }
        PTZSettings Zoom { get; set; }
    }

    public interface IVideoChannelProvider
    {
        string VideoChannel { get; set; }
    }

    public interface IPTZPresetSettings
    {
        bool PTZPresetsSupported { get; }
        int PTZPresetCount { get; }
        IPTZPresetInfo get_PTZPreset(int index);
        void ClearPresets();
        void AddPreset(int Number, string Description);
        void SendPreset(int presetNumber);
        void SetPreset(int presetNumber);
        void RemovePreset(int presetNumber);
        int PTZPresetDataCount { get; }
        IPTZPresetData this[int index] { get; }
    }

    public interface IPTZPresetTours
    {
        int PTZPresetTourCount { get; }
        IPTZPresetTour this[int index] { get; }
    }

    public interface IPTZPresetTour
    {
        string Description { get; set; }
        string UniqueReference { get; }
        bool AutoRestart { get; set; }
        int AutoRestartDwell { get; set; }
        bool DefaultTour { get; set; }
        int PTZTourPresetDataCount { get; }
        IPTZTourPresetData this[int index] { get; }
    }

    public interface IPTZTourPresetData
    {
        IPTZPresetData PTZPresetData { get; }
        int Dwell { get; set; }
    }

    public interface IActivatePTZPreset
    {
        void ActivatePresetReference(string uniquePresetReference);
    }

    public interface IRecordingStateProvider
    {
        bool Recording { get; }
    }

    public interface IClip
    {
        DateTime StartDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        string Url { get; set; }
        SymConfig.IIPConnectionSettings Connection { get; set; }
        int FileCount { get; }
        string get_File(int index);
        void AddFile(string pVal);
    }
}

// Stand-in declarations of the Symmetry host's SymConfig type library (not part of the product):
// the interfaces and enums that the plug-in uses and the first commit's interop files don't hold,
// with only the members that are called or implemented. The host's own type library is needed
// on Windows.
using System;

namespace SymConfig
{
    public enum OnlineStatusEnum
    {
        Unknown,
        Offline,
        Online,
    }

    public interface IPlugin
    {
        int PluginObjectCount { get; }
        void PluginObjectProperties(int index, IPluginProperties pluginProperties);
    }

    public interface IPluginProperties
    {
        string CategoryGUID { get; set; }
        string CoClassGUID { get; set; }
        string DisplayText { get; set; }
        string ServerCoClassGUID { get; set; }
    }

    public interface IConfigurableObject
    {
        int ConfigPageCount { get; }
        string get_ConfigPageClass(int index);
    }

    public interface IIPConnectionSettings
    {
        string IPAddress { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        bool Offline { get; set; }
    }

    /// <summary>
    /// The host's property bag: names by index, values by index or name.
    /// </summary>
    public interface ISMSItemPropertyBag
    {
        int Count { get; }
        string this[int index] { get; }
        object get_PropertyValue(int index);
        object Read(string name);
        void Write(string name, object value);
    }

    public interface ISMSItemPropertyBagStorage
    {
        void Load(ISMSItemPropertyBag propertyBag);
        void Save(ISMSItemPropertyBag propertyBag);
    }

    public interface IParentObject
    {
        dynamic ParentObject { set; }
    }

    public interface IOnlineStatusProvider
    {
        OnlineStatusEnum OnlineStatus { get; }
    }

    public interface IOnlineConfiguration
    {
        bool UseOnlineConfiguration { get; set; }
    }

    public interface IAudioSettings
    {
        bool EnableAudio { get; set; }
    }

    public interface IAudioRecordingSettings
    {
        bool EnableAudioRecording { get; set; }
    }

    /// <summary>
    /// How the host hands a config page the object it configures and asks it to load and save.
    /// </summary>
    public interface IConfigPage
    {
        string Caption { get; }
        object ConfigurableObject { get; set; }
        void LoadPage();
        void SavePage(object configurableObject);
    }
}

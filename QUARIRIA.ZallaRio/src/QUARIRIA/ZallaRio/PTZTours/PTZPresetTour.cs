using System;
using System.Collections.Generic;
using System.ComponentModel;
using SymCamera;

namespace QUARIRIA.ZallaRio.PTZTours
{
    /// <summary>
    /// A Camera's tours, as the tour page puts them back into it.
    /// </summary>
    public interface IPTZPresetToursEx
    {
        void ClearTours();
        void AddTour(IPTZPresetTour presetTour);
    }

    /// <summary>
    /// A tour's presets as the list that the tour page edits.
    /// </summary>
    public interface IPTZPresetTourEx
    {
        BindingList<IPTZTourPresetDataEx> GetTourPresetDataList();
    }

    public interface IPTZTourPresetDataEx : IPTZTourPresetData
    {
        string Description { get; set; }
    }

    /// <summary>
    /// A PTZ tour: its presets in order, each with a dwell time; kept in the Camera's "Tours".
    /// </summary>
    [Serializable]
    public class PTZPresetTour : IPTZPresetTour, IPTZPresetTourEx
    {
        private BindingList<IPTZTourPresetDataEx> m_presets = new BindingList<IPTZTourPresetDataEx>();

        public string Description { get; set; }
        public string UniqueReference { get; set; } = Guid.NewGuid().ToString();
        public bool AutoRestart { get; set; }
        public int AutoRestartDwell { get; set; }
        public bool DefaultTour { get; set; }

        public int PTZTourPresetDataCount
        {
            get { return m_presets.Count; }
        }

        public IPTZTourPresetData this[int index]
        {
            get { return m_presets[index]; }
        }

        public BindingList<IPTZTourPresetDataEx> GetTourPresetDataList()
        {
            return m_presets;
        }
    }

    /// <summary>
    /// One preset of a tour and how long the camera stays on it, in seconds.
    /// </summary>
    [Serializable]
    public class PTZTourPresetData : IPTZTourPresetDataEx
    {
        public PTZTourPresetData(IPTZPresetData presetData)
        {
            PTZPresetData = presetData;
            Description = presetData.Description;
        }

        public IPTZPresetData PTZPresetData { get; private set; }
        public string Description { get; set; }
        public int Dwell { get; set; }
    }
}

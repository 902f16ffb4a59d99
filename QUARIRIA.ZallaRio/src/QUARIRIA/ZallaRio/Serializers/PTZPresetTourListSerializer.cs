using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SymCamera;

namespace QUARIRIA.ZallaRio.Serializers
{
    /// <summary>
    /// The Camera's tours in the "Tours" property, as AlarmTypeInfoListSerializer keeps the alarm
    /// types.
    /// </summary>
    [Serializable]
    public class PTZPresetTourListSerializer : ISerializable
    {
        private List<IPTZPresetTour> m_tours = new List<IPTZPresetTour>();

        public PTZPresetTourListSerializer()
        {
        }

        /// <summary>
        /// Keeps every entry whose value is an IPTZPresetTour and drops the rest, including nulls.
        /// Entry names are ignored; only the values count.
        /// </summary>
        protected PTZPresetTourListSerializer(SerializationInfo info, StreamingContext context) : this()
        {
            foreach (SerializationEntry item in info)
            {
                IPTZPresetTour tour = item.Value as IPTZPresetTour;
                if (tour != null)
                {
                    m_tours.Add(tour);
                }
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            int entry = 0;
            foreach (IPTZPresetTour item in m_tours)
            {
                // Names are the running positions "0", "1", "2", so each is unique within info.
                info.AddValue((entry++).ToString(), item);
            }
        }

        public List<IPTZPresetTour> GetList()
        {
            return new List<IPTZPresetTour>(m_tours);
        }

        public void SetList(List<IPTZPresetTour> tours)
        {
            m_tours = new List<IPTZPresetTour>(tours);
        }
    }
}

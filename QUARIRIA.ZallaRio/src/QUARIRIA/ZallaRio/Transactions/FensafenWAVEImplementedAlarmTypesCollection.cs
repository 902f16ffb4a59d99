using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using SymEvents;

namespace QUARIRIA.ZallaRio.Transactions
{
    /// <summary>
    /// The alarm types a server or camera offers, each with its enabled flag.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FensafenWAVEImplementedAlarmTypesCollection : ImplementedAlarmTypesCollection
    {
        private readonly List<IImplementedAlarmTypeInfo> m_items = new List<IImplementedAlarmTypeInfo>();

        /// <summary>
        /// Adds the type, enabled, unless it is already there.
        /// </summary>
        public void Add(AlarmTypeEnum pVal)
        {
            lock (m_items)
            {
                if (FindAlarmTypeInfo(pVal) == null)
                {
                    m_items.Add(new AlarmTypeInfo(pVal, true));
                }
            }
        }

        public int Count
        {
            get { lock (m_items) { return m_items.Count; } }
        }

        public IImplementedAlarmTypeInfo FindAlarmTypeInfo(AlarmTypeEnum paramAlarmType)
        {
            lock (m_items) { return m_items.FirstOrDefault(x => x.ImplementedAlarmType == paramAlarmType); }
        }

        public IImplementedAlarmTypeInfo this[int index]
        {
            get { lock (m_items) { return index >= 0 && index < m_items.Count ? m_items[index] : null; } }
        }
    }

    /// <summary>
    /// One alarm type and whether it is raised; kept in the "Alarms" property.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class AlarmTypeInfo : IImplementedAlarmTypeInfo
    {
        public AlarmTypeInfo(AlarmTypeEnum alarmType, bool enabled)
        {
            ImplementedAlarmType = alarmType;
            Enabled = enabled;
        }

        public AlarmTypeEnum ImplementedAlarmType { get; private set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Resolves the types of the "Alarms" and "Tours" blobs in this assembly, whatever version of
    /// it wrote them.
    /// </summary>
    public class AssemblyBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Assembly.GetExecutingAssembly().GetType(typeName) ?? Type.GetType(typeName + ", " + assemblyName);
        }
    }
}

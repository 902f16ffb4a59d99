/*
 * Turns a list into a Base64 string and back, for keeping it as a text value. ListSerializer
 * creates an ITEMTYPE wrapper, passes the list to its SetList, binary-serializes the wrapper and
 * Base64-encodes the bytes. Deserialize decodes, deserializes the wrapper and returns what its
 * GetList builds. AlarmTypeInfoListSerializer is one such wrapper: SetList copies alarm type
 * entries into its private list, GetObjectData writes them under index keys, the deserialization
 * constructor reads them back, and GetList rebuilds a collection from them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using SymEvents;
using QUARIRIA.ZallaRio.Transactions;
using SymCamera;
using QUARIRIA.ZallaRio.PTZTours;

namespace QUARIRIA.ZallaRio.Serializers
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class ListSerializer<ITEMTYPE,LISTTYPE>
    {
        /// <summary>
        /// Returns an empty string for a null list or a null wrapper. ITEMTYPE needs a public
        /// parameterless constructor and a SetList method taking the list, or the reflective call
        /// throws.
        /// </summary>
        public static string Serialize(LISTTYPE list)
        {
            if (list != null)
            {
                var test = Activator.CreateInstance<ITEMTYPE>();
                if (test != null)
                {
                    test.GetType().InvokeMember("SetList", System.Reflection.BindingFlags.InvokeMethod, null, test, new object[] { list });
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        //BinaryFormatter seems to works best with embedded types
                        IFormatter binForm = new BinaryFormatter();
                        binForm.GetType().InvokeMember("Serialize", System.Reflection.BindingFlags.InvokeMethod, null, binForm, new object[] { memStream, test });
                        // Encodes the stream's underlying byte array as Base64 so the whole
                        // payload fits in a single string.
                        return Convert.ToBase64String(memStream.GetBuffer());
                    }
                }
            }
            return string.Empty;

        }
        /// <summary>
        /// property must be null or a string, since it is cast. Null or empty text returns
        /// defaultList cast to LISTTYPE, and so does a null deserialized object. The deserialized
        /// object must expose a parameterless GetList.
        /// </summary>
        public static LISTTYPE Deserialize(object property, object defaultList)
        {
            if (!string.IsNullOrEmpty((string)property))
            {
                using (MemoryStream memStream = new MemoryStream(Convert.FromBase64String(property.ToString())))
                {
                    BinaryFormatter serialFormatter = new BinaryFormatter();
                    // Set before Deserialize so that type resolution for the stream goes through
                    // AssemblyBinder.
                    serialFormatter.Binder = new AssemblyBinder();
                    object result = serialFormatter.Deserialize(memStream);
                    if (result != null)
                    {
                        return (LISTTYPE)result.GetType().InvokeMember("GetList", System.Reflection.BindingFlags.InvokeMethod, null, result, new object[0]);
                    }
                }
            }
            return (LISTTYPE)defaultList;
        }
    }

    [Serializable]
    public class AlarmTypeInfoListSerializer : ISerializable
    {
        /// <summary>
        /// Holds the entries copied in by SetList or read back by the deserialization constructor,
        /// and is what GetObjectData writes out.
        /// </summary>
        private List<IImplementedAlarmTypeInfo> m_alarmTypeInfoList = new List<IImplementedAlarmTypeInfo>();

        public AlarmTypeInfoListSerializer()
        {

        }

        // Deserialization constructor.
        protected AlarmTypeInfoListSerializer(SerializationInfo info, StreamingContext context) : this()
        {
            if (info == null)
                throw new System.ArgumentNullException("info");

            // Entry names are ignored. Each value that implements IImplementedAlarmTypeInfo is
            // added, and any other value is skipped.
            foreach (SerializationEntry item in info)
            {
                IImplementedAlarmTypeInfo implementedAlarmTypeInfo = item.Value as IImplementedAlarmTypeInfo;
                if (implementedAlarmTypeInfo != null)
                {
                    m_alarmTypeInfoList.Add(implementedAlarmTypeInfo);
                }
            }
        }

        // Serialization function.
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter = true)]
        protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keys are running indices: three entries are written as "0", "1" and "2", so every
            // key is unique.
            int entry = 0;
            foreach (IImplementedAlarmTypeInfo item in m_alarmTypeInfoList)
            {
                info.AddValue((entry++).ToString(), item);
            }
        }

        // Implement this method to serialize data. The method is called 
        // on serialization.
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.LinkDemand,
            Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new System.ArgumentNullException("info");

            GetObjectData(info, context);
        }

        /// <summary>
        /// Builds a fresh collection on each call. Add takes only the alarm type, so the matching
        /// info is looked up afterwards to carry over Enabled. If the lookup returns null, that
        /// entry keeps the collection's default Enabled value.
        /// </summary>
        public IImplementedAlarmTypesCollection GetList()
        {
            IImplementedAlarmTypesCollection collection = new FensafenWAVEImplementedAlarmTypesCollection();
            foreach (IImplementedAlarmTypeInfo item in m_alarmTypeInfoList)
            {
                collection.Add(item.ImplementedAlarmType);
                IImplementedAlarmTypeInfo info = collection.FindAlarmTypeInfo(item.ImplementedAlarmType);
                if (info != null)
                {
                    info.Enabled = item.Enabled;
                }
            }
            return collection;
        }

        public void SetList(IImplementedAlarmTypesCollection implementedAlarmTypesCollection)
        {
            // Cleared first, so each call replaces the previous contents instead of appending.
            // Null items are skipped, and each kept item is copied as a new AlarmTypeInfo with its
            // type and Enabled flag.
            m_alarmTypeInfoList.Clear();
            for (int x = 0; x < implementedAlarmTypesCollection.Count; x++)
            {
                IImplementedAlarmTypeInfo item = implementedAlarmTypesCollection[x];
                if (item != null)
                {
                    m_alarmTypeInfoList.Add(new AlarmTypeInfo(item.ImplementedAlarmType, item.Enabled));
                }
            }
        }
    }
}

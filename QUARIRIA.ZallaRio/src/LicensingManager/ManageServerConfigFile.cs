/*
 * Keeps the list of license server host addresses, persisted as XML in licserver.cfg under a
 * ZALLEDOR folder in local application data. The hosts are exposed through IList<string>, and
 * every access to the inner list happens under one lock. Read replaces the in-memory list from the
 * file, and Save writes the current list back. Edits are not saved automatically, so callers must
 * call Save. GetInstance offers a shared instance that is read once when created.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;

namespace LicensingManager
{
    internal class ManageServerConfigFile : IList<string>
    {
        private const string filename = "licserver.cfg";
        private string filepath = "";
        /// <summary>
        /// Guards _Hosts in every member that touches it, including Read and Save.
        /// </summary>
        private object objLock = new object();

        List<string> _Hosts = new List<string>();
        public int Count
        {
            get {
                int count = 0;
                lock(objLock) {
                    count = _Hosts.Count;
                }
                return count;
            }
        }
        bool _IsReadOnly = false;
        public bool IsReadOnly
        {
            get {
                return _IsReadOnly;
            }
        }

        /// <summary>
        /// Reading an index at or beyond Count returns an empty string instead of throwing. The
        /// setter has no such check and throws for a bad index.
        /// </summary>
        public string this[int index] {
            get {
                string host = "";
                lock(objLock) {
                    if (_Hosts.Count > index) {
                        host = _Hosts[index];
                    }
                }
                return host;
            }

            set
            {
                lock (objLock) {
                    _Hosts[index] = value;
                }
            }
        }

        public ManageServerConfigFile()
        {
            // Creates the directory if needed but does not read the file; call Read or use
            // GetInstance to load the hosts.
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZALLEDOR");
            Console.WriteLine(dir);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            filepath = Path.Combine(dir, filename);
        }

        private static ManageServerConfigFile _Instance;

        /// <summary>
        /// Reads the file only when the shared instance is first created; later calls return it
        /// without reading again.
        /// </summary>
        public static ManageServerConfigFile GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new ManageServerConfigFile();
                _Instance.Read();
            }

            return _Instance;
        }

        public void Read()
        {
            lock (objLock) {
                // A missing file leaves the current list untouched. Clear runs only after
                // deserialization succeeds, so a malformed file is traced and the previous hosts
                // are kept.
                if (File.Exists(filepath)) {
                    StreamReader sr = new StreamReader(filepath);

                    try {
                        XmlSerializer ser = new XmlSerializer(typeof(ManageServerConfigure));
                        var cfg = (ManageServerConfigure)ser.Deserialize(sr);
                        _Hosts.Clear();
                        _Hosts.AddRange(cfg.Hosts);
                    } catch (Exception ex) {
                        Trace.WriteLine("ManageServerConfigFile Read: " + ex.ToString());
                    } finally {
                        sr.Close();
                    }
                }
            }
        }

        public void Save()
        {
            lock (objLock) {
                // Copies the hosts into a new ManageServerConfigure so that the serialized root
                // holds a Hosts list.
                ManageServerConfigure cfg = new ManageServerConfigure();
                
                cfg.Hosts.AddRange(_Hosts);

                WriteXML(typeof(ManageServerConfigure), cfg);
            }
        }

        /// <summary>
        /// File.Create truncates any existing file before writing. Failures are traced and not
        /// rethrown, so Save reports no error to its caller.
        /// </summary>
        private void WriteXML(Type type, object data)
        {
            try {
                using (FileStream fs = File.Create(filepath)) {
                    XmlSerializer serializer = new XmlSerializer(type);
                    serializer.Serialize(fs, data);
                }
            } catch (Exception ex) {
                Trace.WriteLine("ManageServerConfigFile WriteXML: " + ex.ToString());
            }
        }

        public int IndexOf(string item)
        {
            int index = -1;
            lock (objLock) {
                index = _Hosts.IndexOf(item);
            }
            return index;
        }

        public void Insert(int index, string item)
        {
            lock (objLock) {
                _Hosts.Insert(index, item);
            }
        }

        public void RemoveAt(int index)
        {
            lock (objLock) {
                // An index at or past Count is ignored instead of throwing.
                if (_Hosts.Count > index) {
                    _Hosts.RemoveAt(index);
                }
            }
        }

        public void Add(string item)
        {
            lock (objLock) {
                _Hosts.Add(item);
            }
        }

        public void Clear()
        {
            lock (objLock) {
                _Hosts.Clear();
            }
        }

        public bool Contains(string item)
        {
            bool result = false;
            lock(objLock) {
                result = _Hosts.Contains(item);
            }
            return result;
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            lock (objLock) {
                _Hosts.CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(string item)
        {
            bool result = false;
            lock (objLock) {
                result = _Hosts.Remove(item);
            }
            return result;
        }

        public IEnumerator<string> GetEnumerator()
        {
            IEnumerator<string> enumerator;
            // Only obtaining the enumerator is locked; the enumeration itself then walks the live
            // list outside the lock.
            lock(objLock) {
                enumerator = _Hosts.GetEnumerator();
            }
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator() 
        {
            IEnumerator<string> enumerator;
            lock (objLock) {
                enumerator = _Hosts.GetEnumerator();
            }

            return enumerator;
        }
    }

    /// <summary>
    /// XML root for licserver.cfg. The constructor gives Hosts an empty list so Save can add to it
    /// directly.
    /// </summary>
    public class ManageServerConfigure
    {
        public ManageServerConfigure()
        {
            Hosts = new List<string>();
        }

        public List<string> Hosts { get; set; }
    }
}

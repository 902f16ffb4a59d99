/*
 * Keeps a lock-guarded list of host URL strings, exposed through IList<string>, and persists it as
 * XML in LMserver.cfg in a subfolder of the common application-data folder. GetInstance builds one
 * shared instance on first use. Its constructor seeds a default entry, and Read then replaces that
 * entry with the file's Hosts if the file exists and deserializes. Save copies the list into a
 * ManageServerConfigure object and writes it back with XmlSerializer, replacing the file. Each
 * list member takes objLock, so reads, edits and Save do not interleave on the list itself.
 */
namespace LicensingManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Serialization;

    internal class ManageServerConfigFile : IList<string>
    {
        const string filename = "LMserver.cfg";
        // IList
        public int Count
        {
            // The count is read under objLock, but it can be stale as soon as the lock is
            // released.
            get
            {
                int count = 0;

                lock (this.objLock)
                {
                    count = this._Hosts.Count;
                }

                return count;
            }
        }
        public bool IsReadOnly { get { return _IsReadOnly; } }
        public string this[int index]
        {
            // An index at or above Count returns an empty string instead of throwing; a negative
            // index still passes the check and List throws.
            get
            {
                string data = "";

                lock (this.objLock)
                {
                    if (_Hosts.Count > index)
                    {
                        data = _Hosts[index];
                    }
                }

                return data;
            }
            // The setter has no range check, so List throws for any index outside 0 to Count-1.
            set
            {
                lock (this.objLock)
                {
                    _Hosts[index] = value;
                }
            }
        }
        // IList

        private string filepath = "";
        /// <summary>
        /// Guards _Hosts in every member; Read and Save also hold it across their file I/O.
        /// </summary>
        private object objLock = new object();
        private List<string> _Hosts = new List<string>();
        private bool _IsReadOnly;

        /// <summary>
        /// Creates the folder if it is missing and seeds _Hosts with a listener prefix on port
        /// 7111, so a missing or unreadable file still leaves one host.
        /// </summary>
        public ManageServerConfigFile()
        {
            String data = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Elmebex");

            Console.WriteLine(data);
            if (Directory.Exists(data) == false)
            {
                Directory.CreateDirectory(data);
            }

            filepath = Path.Combine(data, filename);

            _Hosts.Add("http://+:7111/api/");
        }

        private static ManageServerConfigFile _Instance;
        /// <summary>
        /// Only the first call creates the instance and loads the file; later calls return the same
        /// object without rereading.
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

        /// <summary>
        /// Clear runs only after Deserialize succeeds, so a file that fails to parse is traced and
        /// the seeded host is kept; a file with an empty Hosts list empties the list.
        /// </summary>
        private void Read()
        {
            lock (this.objLock)
            {
                if (System.IO.File.Exists(filepath))
                {
                    using (StreamReader sr = new StreamReader(filepath))
                    {
                        try
                        {
                            XmlSerializer xmls = new XmlSerializer(typeof(ManageServerConfigure));
                            ManageServerConfigure cs = (ManageServerConfigure)xmls.Deserialize(sr);
                            this._Hosts.Clear();
                            this._Hosts.AddRange(cs.Hosts);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The list is copied into a new ManageServerConfigure while objLock is held, so the file
        /// reflects one consistent state of _Hosts.
        /// </summary>
        public void Save()
        {
            lock (this.objLock)
            {
                ManageServerConfigure cs = new ManageServerConfigure();
                cs.Hosts.AddRange(this._Hosts);
                this.WriteXML(typeof(ManageServerConfigure), cs);
            }
        }
        /// <summary>
        /// File.Create truncates any existing file before serializing; an exception from Serialize
        /// is traced, not rethrown, and the file keeps whatever was written.
        /// </summary>
        private void WriteXML(Type type, object data)
        {
            using (FileStream fs = System.IO.File.Create(filepath))
            {
                try
                {
                    XmlSerializer w = new XmlSerializer(type);
                    w.Serialize(fs, data);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex);
                }
            }
        }

        public int IndexOf(string item)
        {
            int index = -1;

            lock (this.objLock)
            {
                index = this._Hosts.IndexOf(item);
            }

            return index;
        }
        public void Insert(int index, string item)
        {
            lock (this.objLock)
            {
                this._Hosts.Insert(index, item);
            }
        }
        /// <summary>
        /// Out-of-range indexes are ignored here, unlike Insert and the indexer setter, which let
        /// List throw.
        /// </summary>
        public void RemoveAt(int index)
        {
            lock (this.objLock)
            {
                if (index >= 0 && index < _Hosts.Count)
                {
                    this._Hosts.RemoveAt(index);
                }
            }
        }
        public void Add(string item)
        {
            lock (this.objLock)
            {
                this._Hosts.Add(item);
            }
        }
        public void Clear()
        {
            lock (this.objLock)
            {
                this._Hosts.Clear();
            }
        }
        public bool Contains(string item)
        {
            bool reval = false;

            lock (this.objLock)
            {
                reval = this._Hosts.Contains(item);
            }

            return reval;
        }
        public void CopyTo(string[] array, int arrayIndex)
        {
            lock (this.objLock)
            {
                this._Hosts.CopyTo(array, arrayIndex);
            }
        }
        public bool Remove(string item)
        {
            bool reval = false;

            lock (this.objLock)
            {
                reval = this._Hosts.Remove(item);
            }

            return reval;
        }
        /// <summary>
        /// The lock covers only creating the enumerator. Iteration then runs outside the lock over
        /// the live list, and List's enumerator throws InvalidOperationException if the list
        /// changes in the meantime.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            IEnumerator<string> reval;

            lock (this.objLock)
            {
                reval = this._Hosts.GetEnumerator();
            }

            return reval;
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            IEnumerator<string> reval;

            lock (this.objLock)
            {
                reval = this._Hosts.GetEnumerator();
            }

            return reval;
        }
    }

    /// <summary>
    /// The XML shape that Read and Save serialize; the constructor makes Hosts a non-null empty
    /// list so that Save can AddRange into it.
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

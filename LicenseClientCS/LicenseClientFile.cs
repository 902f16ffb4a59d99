/*
 * Keeps a per-user cache of licence check results as XML and exposes it through one process-wide
 * instance. The constructor reads the file if it exists; otherwise it writes a fresh file at once,
 * so Created is fixed from the first run. Add and Clear change only the list in memory, so nothing
 * reaches the file until Save. Replacing the cache therefore means Clear, an Add for each licence,
 * then Save. The list members and IsExpired share one lock, and IsExpired works out the trial or
 * licence state from Created and the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using LicenseClientCS;
using LicenseWebAPI.Controllers.Models;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// The plug-in's cache of the licence manager's answer (LicenseClientResource as XML in
    /// %LOCALAPPDATA%\ZALLEDOR\licclient.cfg, beside licserver.cfg). Created is kept from the
    /// first save: the trial runs from it.
    /// </summary>
    internal class LicenseClientFile : IEnumerable<LicenseCheckInfo>
    {
        private const string filename = "licclient.cfg";
        private static LicenseClientFile _Instance;
        private readonly object objLock = new object();
        private readonly string filepath;
        /// <summary>
        /// Replaced as a whole by the loaded list; a file with no Licenses element gives an empty
        /// list rather than null, so Count and All never see null.
        /// </summary>
        private List<LicenseCheckInfo> Licenses = new List<LicenseCheckInfo>();

        /// <summary>
        /// The instance is built on the first call, so the file read or first save happens then and
        /// not when the type loads.
        /// </summary>
        public static LicenseClientFile GetInstance()
        {
            if (_Instance == null)
            {
                _Instance = new LicenseClientFile();
            }
            return _Instance;
        }

        private LicenseClientFile()
        {
            // The ZALLEDOR folder under the user's local application data; CreateDirectory does
            // nothing when the folder exists, and Save needs it to be there.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZALLEDOR");
            Directory.CreateDirectory(dir);
            filepath = Path.Combine(dir, filename);
            // These defaults stand for a missing or unreadable file, so a new cache starts its
            // trial now.
            Created = DateTime.UtcNow;
            LastUpdate = DateTime.UtcNow;
            if (File.Exists(filepath))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(filepath))
                    {
                        LicenseClientResource resource = (LicenseClientResource)new XmlSerializer(typeof(LicenseClientResource)).Deserialize(reader);
                        Created = resource.Created;
                        LastUpdate = resource.LastUpdate;
                        Licenses = resource.Licenses ?? new List<LicenseCheckInfo>();
                    }
                }
                catch (Exception ex)
                {
                    // An unreadable file is only traced and left as it is; the next Save
                    // overwrites it with the current time as Created.
                    Trace.WriteLine("LicenseClientFile Read: " + ex.ToString());
                }
            }
            else
            {
                // Writing the empty cache at once is what makes Created survive later runs.
                Save();
            }
        }

        public DateTime Created { get; set; }
        public DateTime LastUpdate { get; set; }

        public int Count
        {
            get { lock (objLock) { return Licenses.Count; } }
        }

        public void Clear()
        {
            lock (objLock) { Licenses.Clear(); }
        }

        public void Add(LicenseCheckInfo license)
        {
            lock (objLock) { Licenses.Add(license); }
        }

        public void Save()
        {
            lock (objLock)
            {
                // The resource holds the live list, so it is serialized inside the lock, which
                // keeps Add and Clear out while it is written.
                LicenseClientResource resource = new LicenseClientResource { Created = Created, LastUpdate = LastUpdate, Licenses = Licenses };
                // StreamWriter replaces the whole file on each save.
                using (StreamWriter writer = new StreamWriter(filepath))
                {
                    new XmlSerializer(typeof(LicenseClientResource)).Serialize(writer, resource);
                }
            }
        }

        /// <summary>
        /// LicenseClient.IsExpired's rule: with no licences a trial of DemoMaxDays from Created,
        /// never expired on the creation day; with licences, expired only when every one is.
        /// </summary>
        public bool IsExpired()
        {
            lock (objLock)
            {
                if (Licenses.Count == 0)
                {
                    // A trial is never expired on its creation UTC date, whatever DemoMaxDays is;
                    // after that it expires once Created plus DemoMaxDays has passed. With
                    // DemoMaxDays 30 and Created at day 0 10:00 UTC, it turns true at day 30
                    // 10:00; with DemoMaxDays 0 it turns true at the next UTC midnight.
                    return Created.Date != DateTime.UtcNow.Date && Created.AddDays(LicenseClientDefine.DemoMaxDays) <= DateTime.UtcNow;
                }
                // The stored status string is compared with the enum name, so one licence in any
                // other state keeps the result false.
                return Licenses.All(x => x.LicenseStatus == LicenseClientStatus.Expired.ToString());
            }
        }

        public IEnumerator<LicenseCheckInfo> GetEnumerator()
        {
            // Returns a copy taken under the lock, so a caller can iterate while others Add or
            // Clear.
            lock (objLock) { return Licenses.ToList().GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

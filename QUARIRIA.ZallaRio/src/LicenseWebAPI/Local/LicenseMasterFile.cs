/*
 * Keeps the license records as one shared in-memory list, loads it from an XML file in the common
 * application data folder and writes it back to that file. Create builds a single instance on
 * first call and loads the file once; later calls return that same object. Every list operation
 * takes objLock, and enumeration hands out a copy so callers never walk the live list. Save, which
 * Dispose also calls, rewrites the whole file from the current list and its Created stamp. A
 * private check decodes a license key, request code and activation code and matches them against
 * each other and against this machine.
 */
using LicenseClientCS;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace LicenseWebAPI.Local
{
    /// <summary>
    /// Works as a thread-locked IList over LicenseFileInfo; Dispose persists the list, so disposing
    /// the shared instance also writes the file.
    /// </summary>
    internal class LicenseMasterFile : IList<LicenseFileInfo>, IDisposable
    {
        /// <summary>
        /// Holds the one instance that Create returns; it stays null until the first Create call.
        /// </summary>
        private static LicenseMasterFile _Instance;
        private const String filename = "hta.lic";
        private string filepath = "";
        /// <summary>
        /// Guards Licenses and the file reads and writes, so list changes and Save cannot
        /// interleave on the same object.
        /// </summary>
        private object objLock = new object();
        private List<LicenseFileInfo> Licenses = new List<LicenseFileInfo>();

        /// <summary>
        /// Defaults to construction time and is replaced by the stored value when Read deserializes
        /// the file, so the stamp survives restarts.
        /// </summary>
        private DateTime _Created = DateTime.UtcNow;

        public static LicenseMasterFile Create()
        {
            // Reads the file only when the instance is first built; later calls return the cached
            // list without reloading from disk.
            if(_Instance == null)
            {
                _Instance = new LicenseMasterFile();
                _Instance.Read();
            }
            return _Instance;
        }

        /// <summary>
        /// Makes sure the fixed subfolder under the common application data folder exists, so later
        /// writes to filepath do not fail on a missing directory.
        /// </summary>
        public LicenseMasterFile()
        {
            string pathString = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Elmebex");

            Console.WriteLine(pathString);
            if (!System.IO.Directory.Exists(pathString))
            {
                System.IO.Directory.CreateDirectory(pathString);
            }
            filepath = System.IO.Path.Combine(pathString, filename);
        }

        public void Dispose()
        {
            Save();
        }

        public LicenseFileInfo this[int index] 
        { 
            get
            {
                LicenseFileInfo _ret = null;
                lock (objLock)
                {
                    // Returns null for an index at or past Count instead of throwing.
                    if (Licenses.Count > index)
                    {
                        _ret = Licenses[index];
                    }
                }
                return _ret;
            }
            set
            {
                lock (objLock)
                {
                    Licenses[index] = value;
                }
            }
        }

        public LicenseFileInfo this[string key]
        {
            get
            {
                LicenseFileInfo info;
                lock (objLock)
                {
                    // Matches on LicenseKey and returns the first hit, or null when no record has
                    // that key.
                    info = Licenses.FirstOrDefault(l => l.LicenseKey == key);
                }

                return info;
            }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can iterate while other threads add or
        /// remove entries.
        /// </summary>
        public IEnumerable<LicenseFileInfo> GetEnumerable()
        {
            List<LicenseFileInfo> collection = new List<LicenseFileInfo>();
            lock (objLock)
            {
                collection.AddRange(Licenses);
            }
            return collection;
        }

        public ICollection<LicenseFileInfo> GetCollection()
        {
            List<LicenseFileInfo> collection = new List<LicenseFileInfo>();
            lock (objLock)
            {
                collection.AddRange(Licenses);
            }
            return collection;
        }

        public void Add(LicenseFileInfo licenseFileInfo)
        {
            lock (objLock)
            {
                // Rejects a second record with the same LicenseKey, which keeps the string indexer
                // and Delete(string) aimed at a single entry.
                LicenseFileInfo find = Licenses.FirstOrDefault(x => x.LicenseKey == licenseFileInfo.LicenseKey);
                if (find != null)
                {
                    throw new LicenseScriptException(
                        LicenseErrorHelper.GetInstance().Message(857));
                }
                Licenses.Add(licenseFileInfo);
            }
        }

        public void RemoveAt(int index)
        {
            lock (objLock)
            {
                // An index at or past Count is ignored rather than raising an error.
                if (Licenses.Count > index)
                {
                    Licenses.RemoveAt(index);
                }
            }
        }

        public void Delete(LicenseFileInfo info)
        {
            lock (objLock)
            {
                Licenses.Remove(info);
            }
        }

        public void Delete(String licenseKey)
        {
            lock (objLock)
            {
                LicenseFileInfo fi = Licenses.FirstOrDefault(x => x.LicenseKey == licenseKey);
                if (fi != null)
                {
                    Licenses.Remove(fi);
                }
            }
        }

        public DateTime Created { get { return _Created; } }

        private void Read()
        {
            lock (objLock)
            {
                // Clears the list only when the file exists; if deserialization then throws, the
                // exception is swallowed and the list stays empty, with _Created left at
                // construction time.
                if (File.Exists(filepath))
                {
                    Licenses.Clear();
                    StreamReader rdr = new StreamReader(filepath);
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(LicenseMasterResource));
                        LicenseMasterResource resource = (LicenseMasterResource)serializer.Deserialize(rdr);
                        Licenses.AddRange(resource.Licenses);
                        _Created = resource.Created;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        rdr.Close();
                    }
                }

                if (Licenses == null)
                {
                    Licenses = new List<LicenseFileInfo>();
                }
            }
        }

        /// <summary>
        /// Throws LicenseScriptException at the first check that fails and returns normally only
        /// when every check passes.
        /// </summary>
        private void LicenseFileModelValidation(LicenseFileModel fileModel)
        {

            LicenseHelper helper = new LicenseHelper();

            LicenseDecodeInfo licenseDecoded = helper.DecodeLicenseKey(fileModel.LicenseKey);
            if (licenseDecoded == null)
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }
            // Accepts a decoded creation time from a fixed lower bound up to one day after the
            // current UTC time, which allows for small clock differences.
            if (licenseDecoded.Created < new DateTime(2020, 1, 1) || licenseDecoded.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            RequestCodeModel reqCodeDecoded = helper.DecodeRequestCode(fileModel.RequestCode);
            if (reqCodeDecoded == null)
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[645].Description);
            }

            // Decodes the activation code against the decoded request code, so it is read in the
            // context of the request it answers.
            ActiveCodeDecodeInfo activeCodeDecoded = helper.DecodeActivationCode(fileModel.ActivationCode, reqCodeDecoded);
            if (activeCodeDecoded == null)
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[1143].Description);
            }

            if (licenseDecoded.ProductCode != reqCodeDecoded.ProductCode)
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[645].Description);
            }
            // The first two partial-id bytes must be equal in the license key and the request
            // code, and then in the activation code, tying all three inputs to the same identity.
            if (licenseDecoded.btPartialId[0] != reqCodeDecoded.btPartialId[0] ||
                licenseDecoded.btPartialId[1] != reqCodeDecoded.btPartialId[1])
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[645].Description);
            }

            if (licenseDecoded.btPartialId[0] != activeCodeDecoded.btPartialId[0] ||
                licenseDecoded.btPartialId[1] != activeCodeDecoded.btPartialId[1])
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[642].Description);
            }

            var ethernetAddresses = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();

            // Compares against the uppercased machine code. An exact match on an address value
            // wins; otherwise each address is compared with its '-' and ':' separators removed, so
            // "00-1A-2B-3C-4D-5E" matches a machine code of "001A2B3C4D5E".
            string machineCode = reqCodeDecoded.MachineCode.ToUpper();
            var found = ethernetAddresses.SingleOrDefault(x => x.Value == machineCode);
            if (found == null)
            {
                if (!ethernetAddresses.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(machineCode))
                {
                    throw new LicenseScriptException(
                        LicenseErrorHelper.GetInstance()[645].Description);
                }
            }

            string OSID = HardwareInfo.GetOSSerialNumber();
            // When device ids are set in LicenseEnvironment, their UTF-8 text replaces the OS
            // serial number as the value to check.
            if (LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                OSID = Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
            }
            // Only the last three characters must equal TargetSerialNo; for example, an OSID of
            // "ABC12345" is compared as "345".
            if (OSID.Substring(OSID.Length - 3, 3) != reqCodeDecoded.TargetSerialNo)
            {
                throw new LicenseScriptException(
                    LicenseErrorHelper.GetInstance()[645].Description);
            }
        }

        /// <summary>
        /// Writes the live list and the Created stamp while still holding the lock, so no change
        /// can land halfway through serialization.
        /// </summary>
        public void Save()
        {
            lock (objLock)
            {
                LicenseMasterResource resource = new LicenseMasterResource();
                resource.Created = _Created;
                resource.Licenses = Licenses;
                WriteXML(typeof(LicenseMasterResource), resource);
            }
        }

        private void WriteXML(Type type, object data)
        {
            try
            {
                // File.Create truncates any existing file, so each save replaces the whole stored
                // list; a failed write is swallowed and leaves no error for the caller.
                using (FileStream fs = File.Create(filepath))
                {
                    XmlSerializer ser = new XmlSerializer(type);
                    ser.Serialize(fs, data);
                }
            }
            catch (Exception)
            {
            }
        }

        public int IndexOf(LicenseFileInfo item)
        {
            // Stays -1 when the item is absent, matching List.IndexOf.
            int index = -1;
            lock (objLock)
            {
                index = Licenses.IndexOf(item);
            }
            return index;
        }

        public void Insert(int index, LicenseFileInfo item)
        {
            lock (objLock)
            {
                Licenses.Insert(index, item);
            }
        }

        public void Clear()
        {
            lock (objLock)
            {
                Licenses.Clear();
            }
        }

        public bool Contains(LicenseFileInfo item)
        {
            bool cont = false;
            lock (objLock)
            {
                cont = Licenses.Contains(item);
            }
            return cont;
        }

        public void CopyTo(LicenseFileInfo[] array, int arrayIndex)
        {
            lock (objLock)
            {
                Licenses.CopyTo(array, arrayIndex);
            }
        }

        public int Count 
        {
            get
            {
                int count = 0;
                lock (objLock)
                {
                    count = Licenses.Count;
                }
                return count;
            }
        }

        public bool IsReadOnly => false;

        public bool Remove(LicenseFileInfo item)
        {
            bool removed = false;
            lock (objLock)
            {
                removed = Licenses.Remove(item);
            }
            return removed;
        }

        /// <summary>
        /// Enumerates a snapshot taken under the lock, so changes made during enumeration do not
        /// invalidate the enumerator.
        /// </summary>
        public IEnumerator<LicenseFileInfo> GetEnumerator()
        {
            List<LicenseFileInfo> collection = new List<LicenseFileInfo>();
            lock (objLock)
            {
                collection.AddRange(Licenses);
            }
            return collection.GetEnumerator();
        }

        /// <summary>
        /// Non-generic enumeration also walks a fresh copy made under the lock.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            List<LicenseFileInfo> collection = new List<LicenseFileInfo>();
            lock (objLock)
            {
                collection.AddRange(Licenses);
            }
            return (System.Collections.IEnumerator)collection.GetEnumerator(); 
        }
    }
}

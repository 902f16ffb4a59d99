/*
 * Keeps the list of license records in memory and persists it as XML in a file under the common
 * application data folder. Create returns one shared instance, building it and loading the file
 * only on the first call. The constructor also fills the shared machine-code and device-id byte
 * lists in LicenseEnvironment when they are empty. Every list operation runs under one lock
 * object, and enumerators work on copies taken under that lock. Changes stay in memory until Save
 * or Dispose writes the whole list back, replacing the file's contents.
 */
using LicenseClientCS;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
namespace LicenseWebAPI.Local
{
    class LicenseMasterFile : IList<LicenseFileInfo>, IDisposable
    {
        static LicenseMasterFile _Instance = null;

        const string filename = "hta.lic";

        /// <summary>
        /// Only the first call constructs and reads the file; later calls return the same instance,
        /// including any unsaved in-memory changes.
        /// </summary>
        public static LicenseMasterFile Create()
        {
            if (LicenseMasterFile._Instance == null)
            {
                _Instance = new LicenseMasterFile();
                _Instance.Read();
            }
            return _Instance;
        }

        /// <summary>
        /// Guards Licenses, and Read and Save also take it; Monitor locks are reentrant, so Read
        /// can call Save while already holding it.
        /// </summary>
        Object objLock = new object();

        String filepath = "";

        private List<LicenseFileInfo> Licenses = new List<LicenseFileInfo>();

        /// <summary>
        /// Defaults to construction time in UTC; Read replaces it with the value stored in the
        /// file, and Save writes it back.
        /// </summary>
        DateTime _Created = DateTime.UtcNow;

        public LicenseMasterFile()
        {
      
            // The folder is created if it is missing, so the later File.Create in WriteXML has a
            // directory to write into.
            String rootpath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Elmebex"); 

            Console.WriteLine(rootpath);

            if (!System.IO.Directory.Exists(rootpath))
            {
                System.IO.Directory.CreateDirectory(rootpath);
            }

            filepath = System.IO.Path.Combine(rootpath, filename);

            // These byte lists are shared, so only the first construction fills them; later
            // instances keep whatever is already there.
            if (LicenseEnvironment.ByteMachineCodes.Count == 0)
            {
                Dictionary<string, byte[]> dicAddr = null;
                // Tries three address queries in turn, moving to the next only when the previous
                // one gives null or no entries; if all three give nothing, the machine code stays
                // empty.
                dicAddr = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
                if (dicAddr == null || dicAddr.Count == 0)
                {
                    dicAddr = NetworkUtil.GetUpIp4AndPhysicalAddress();
                    if (dicAddr == null || dicAddr.Count == 0)
                    {
                        dicAddr = NetworkUtil.GetIp4AndPhysicalAddress();
                    }
                }

                if (dicAddr != null && dicAddr.Count > 0)
                {
                    // Only the first entry's physical address bytes are used as the machine code.
                    String key = dicAddr.First().Key;
                    byte[] rgbAddr = dicAddr.First().Value;

                    LicenseEnvironment.ByteMachineCodes.AddRange(rgbAddr);

                }
            }

            if (LicenseEnvironment.ByteDeviceIds.Count == 0)
            {
                // Hyphens are removed before the ASCII encoding, so a serial such as AB-12-CD is
                // stored as the bytes of AB12CD.
                String szSerailNo = HardwareInfo.GetOSSerialNumber();
                szSerailNo = szSerailNo.Replace("-", "");
                byte[] rgb = System.Text.Encoding.ASCII.GetBytes(szSerailNo.ToString());

                LicenseEnvironment.ByteDeviceIds.AddRange(rgb);
            }

        }

        public int Count
        {
            get
            {
                int rtn = 0;
                lock (objLock)
                {
                    rtn = Licenses.Count;
                }
                return rtn;
            }
        }


        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Explicit interface form with the same behaviour as the public int indexer below.
        /// </summary>
        LicenseFileInfo IList<LicenseFileInfo>.this[int index]
        {
            get
            {
                LicenseFileInfo dic = null;
                lock (objLock)
                {
                    if (Licenses.Count > index)
                    {
                        dic = Licenses[index];
                    }
                }
                return dic;
            }
            set
            {
                lock (objLock)
                {
                    Licenses[index] = value;
                }
            }
        }




        public void Dispose()
        {
            Save();
        }


        /// <summary>
        /// Get returns null when index is at or past Count rather than throwing; a negative index
        /// still reaches List and throws ArgumentOutOfRangeException. Set does no range check of
        /// its own.
        /// </summary>
        public LicenseFileInfo this[int index]
        {
            get
            {
                LicenseFileInfo dic = null;
                lock (objLock)
                {
                    if (Licenses.Count > index)
                    {
                        dic = Licenses[index];
                    }
                }
                return dic;
            }
            set
            {
                lock (objLock)
                {
                    Licenses[index] = value;
                }
            }
        }

        /// <summary>
        /// Finds the first record whose LicenseKey equals key, or null when none does.
        /// </summary>
        public LicenseFileInfo this[String key]
        {
            get
            {
                LicenseFileInfo rtn = null;
                lock (objLock)
                {
                    rtn = Licenses.FirstOrDefault(l => l.LicenseKey == key);
                }
                return rtn;
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate without holding it and later
        /// changes to the list do not affect the copy.
        /// </summary>
        public IEnumerable<LicenseFileInfo> GetEnumerable()
        {
            List<LicenseFileInfo> licenses = new List<LicenseFileInfo>();
            lock (objLock)
            {
                licenses.AddRange(Licenses);
            }
            return licenses;
        }

        public System.Collections.Generic.ICollection<LicenseFileInfo> GetCollection()
        {
            List<LicenseFileInfo> licenses = new List<LicenseFileInfo>();
            lock (objLock)
            {
                licenses.AddRange(Licenses);
            }
            return licenses;
        }

        /// <summary>
        /// Throws LicenseScriptException when a record with the same LicenseKey is already present,
        /// so keys stay unique through this path.
        /// </summary>
        public void Add(LicenseFileInfo licenseFileInfo)
        {
            lock (objLock)
            {
                if (Licenses.FirstOrDefault(x => x.LicenseKey == licenseFileInfo.LicenseKey) != null)
                {
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(857));
                }
                Licenses.Add(licenseFileInfo);
            }
        }

        /// <summary>
        /// An index at or past Count is ignored without error.
        /// </summary>
        public void RemoveAt(int index)
        {
            lock (objLock)
            {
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
                LicenseFileInfo info = Licenses.FirstOrDefault(x => x.LicenseKey == licenseKey);
                if (info != null)
                {
                    Licenses.Remove(info);
                }
            }
        }


        public DateTime Created
        {
            get
            {
                return _Created;
            }
        }

        /// <summary>
        /// Clearing happens only after deserialization succeeds, so a file that fails to parse is
        /// traced and the list keeps its current records. When the file does not exist, Save writes
        /// the current, usually empty, list to create it.
        /// </summary>
        public void Read()
        {
            lock (objLock)
            {
                if (File.Exists(filepath))
                {
                    using (StreamReader file = new StreamReader(filepath))
                    {
                        try
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(LicenseMasterResource));
                            object objMasterFile = xmlSerializer.Deserialize(file);
                            LicenseMasterResource masterFile = (LicenseMasterResource)objMasterFile;

                            Licenses.Clear();

                            this._Created = masterFile.Created;
                            Licenses.AddRange(masterFile.Licenses);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex);
                        }
                    }
                }
                else
                {
                    Save();
                }

                if (Licenses == null)
                {
                    Licenses = new List<LicenseFileInfo>();
                }
            }


        }

        /// <summary>
        /// Decodes the license key, request code and activation code, then checks that they agree
        /// with each other and with this machine, throwing LicenseScriptException at the first
        /// mismatch.
        /// </summary>
        private void LicenseFileModelValidation(LicenseFileModel fileModel)
        {
            LicenseHelper helper = new LicenseHelper();
            LicenseDecodeInfo licenseKeyInfo = helper.DecodeLicenseKey(fileModel.LicenseKey);

            if (licenseKeyInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            // The key's creation time must lie between a fixed lower bound and one day past the
            // current UTC time; the extra day allows for clock differences.
            if (licenseKeyInfo.Created < new DateTime(2020,1,1) || licenseKeyInfo.Created > DateTime.UtcNow.AddDays(1))
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TheInputStringIsNotValid].Description);
            }

            RequestCodeModel requestCodeModel = helper.DecodeRequestCode(fileModel.RequestCode);

            if (requestCodeModel == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.ResponseTypeMustBeReqResp].Description);
            }

            ActiveCodeDecodeInfo activeCodeInfo = helper.DecodeActivationCode(fileModel.ActivationCode, requestCodeModel);

            if (activeCodeInfo == null)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.ActivationCodeWasDecodingFail].Description);
            }

            if (licenseKeyInfo.ProductCode != requestCodeModel.ProductCode)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.ResponseTypeMustBeReqResp].Description);
            }

            // The first two partial-id bytes of the license key must equal those of the request
            // code and, below, those of the activation code.
            if (licenseKeyInfo.btPartialId[0] != requestCodeModel.btPartialId[0] || licenseKeyInfo.btPartialId[1] != requestCodeModel.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.ResponseTypeMustBeReqResp].Description);
            }

            if (licenseKeyInfo.btPartialId[0] != activeCodeInfo.btPartialId[0] || licenseKeyInfo.btPartialId[1] != activeCodeInfo.btPartialId[1])
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.TriggerCodeAndSignedActivationCodeDoNotMatch].Description);
            }

            List<NameParameter> addresses = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
            // The request code's machine code is upper-cased before comparing it with this
            // machine's Ethernet addresses.
            string macAddr = requestCodeModel.MachineCode.ToUpper();

            // SingleOrDefault throws if more than one address equals macAddr exactly. With no
            // exact match, separators are stripped and compared again, so 0A-1B-2C-3D-4E-5F
            // matches a machine code of 0A1B2C3D4E5F.
            var matchedMacAddress = addresses.SingleOrDefault(x => x.Value == macAddr);
            if (matchedMacAddress == null)
            {
                if (!addresses.Select(x => x.Value.Replace("-", "").Replace(":", "")).Contains(macAddr))
                {
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.ResponseTypeMustBeReqResp].Description);
                }
            }

            string targetDeviceId = HardwareInfo.GetOSSerialNumber();
            // When the shared device-id bytes are present they take precedence; they hold the
            // serial with hyphens removed, and ASCII bytes decode the same under UTF8.
            if (LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                targetDeviceId = System.Text.Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
            }

            // Only the last three characters are compared, so a serial of AB12CD345 must match a
            // TargetSerialNo of 345; a value shorter than three characters makes Substring throw.
            if (targetDeviceId.Substring(targetDeviceId.Length - 3, 3) != requestCodeModel.TargetSerialNo)
            {
                throw new LicenseScriptException(LicenseErrorHelper.GetInstance()[EmumLicenseError.ResponseTypeMustBeReqResp].Description);
            }
        }

        public void Save()
        {
            lock (objLock)
            {

                LicenseMasterResource masterResource = new LicenseMasterResource();

                masterResource.Created = this._Created;
                // The live list is handed to the serializer, and the lock is held until writing
                // finishes, so no other thread changes it mid-write.
                masterResource.Licenses = Licenses;

                WriteXML(typeof(LicenseMasterResource), masterResource);

            }
        }

        private void WriteXML(Type type, object data)
        {
            // File.Create truncates an existing file, so the previous contents are lost even if
            // serialization then fails; the failure is only traced and the stream is closed in
            // finally.
            FileStream fs = File.Create(filepath);
            try
            {
                XmlSerializer ser = new XmlSerializer(type);
                ser.Serialize(fs, data);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
            finally
            {
                fs.Close();
            }
        }

        public int IndexOf(LicenseFileInfo item)
        {
            int rtn = -1;
            lock (objLock)
            {
                rtn = Licenses.IndexOf(item);
            }
            return rtn;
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
            bool rtn = false;
            lock (objLock)
            {
                rtn = Licenses.Contains(item);
            }
            return rtn;
        }

        public void CopyTo(LicenseFileInfo[] array, int arrayIndex)
        {
            lock (objLock)
            {
                Licenses.CopyTo(array, arrayIndex);
            }
        }

        public bool Remove(LicenseFileInfo item)
        {
            bool rtn = false;
            lock (objLock)
            {
                rtn = Licenses.Remove(item);
            }
            return rtn;
        }

        /// <summary>
        /// Like GetEnumerable, iterates a copy made under the lock, so adding or removing records
        /// during a foreach does not invalidate the enumerator.
        /// </summary>
        public IEnumerator<LicenseFileInfo> GetEnumerator()
        {
            List<LicenseFileInfo> licenses = new List<LicenseFileInfo>();
            lock (objLock)
            {
                licenses.AddRange(Licenses);
            }
            return licenses.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            List<LicenseFileInfo> licenses = new List<LicenseFileInfo>();
            lock (objLock)
            {
                licenses.AddRange(Licenses);
            }
            return licenses.GetEnumerator();
        }
    }


}

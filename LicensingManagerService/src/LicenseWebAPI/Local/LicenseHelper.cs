/*
 * Converts between dash-separated license strings and structured data. It decodes license keys,
 * builds a request code from this machine's network, OS and serial data, decodes request codes,
 * and decodes activation codes checked against a request's machine bytes. Each code is five
 * five-character blocks written in base 36 with the digits 0-9 and A-Z, read and written by
 * DecodeToLong and LongToRestNum over the two lookup tables the constructor fills. Several blocks
 * lead with a character whose table position, or paired byte, offsets or XOR-masks the rest of the
 * block, so a decoder must look that character up in the same tables. The partial id from a
 * decoded license key feeds the request code, and the machine bytes recovered from a request code
 * supply the key characters that DecodeActivationCode checks.
 */
using System.Net.NetworkInformation;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;
using LicenseClientCS;
using Newtonsoft.Json;

namespace LicenseWebAPI.Local
{
    class LicenseHelper
    {
        /// <summary>
        /// Radix used by LongToRestNum and DecodeToLong; the constructor sets it to 36 again.
        /// </summary>
        uint numberform = 36;
        /// <summary>
        /// Digit characters by position. The constructor repeats the cycle 0-9 then A-Z up to 256
        /// entries, so IndexOf finds a character's first position, 0 to 35, which is its base-36
        /// digit value.
        /// </summary>
        List<char> listLicenseChar = new List<char>();
        /// <summary>
        /// Key bytes parallel to listLicenseChar: the entry at a position is the byte XOR-ed or
        /// ORed into block values when that position's character leads a block. Digits map to 30-39
        /// and letters to their character codes 65-90.
        /// </summary>
        List<byte> listLicenseByte = new List<byte>();

        /// <summary>
        /// Fills both tables in step, ten digits then twenty-six letters per round, stopping at 256
        /// entries. Seven full rounds give 252 entries and the eighth adds only 0 to 3, so indexes
        /// above 35 repeat earlier characters.
        /// </summary>
        public LicenseHelper()
        {
            listLicenseChar.Clear();
            listLicenseByte.Clear();
            for (int i = 0; i < 256; )
            {
                for (int j = 0; j < 10 && i < 256; j++, i++)
                {
                    listLicenseByte.Add((byte)(30 + j));
                    listLicenseChar.Add((char)(48 + j));
                }
                for (int j = 0; j < 26 && i < 256; j++, i++)
                {
                    listLicenseByte.Add((byte)(65 + j));
                    listLicenseChar.Add((char)(65 + j));
                }
            }
            numberform = 36;
        }

        /// <summary>
        /// Result of decoding the fifth license-key block: its leading character and the date read
        /// from it.
        /// </summary>
        private class LicenseKeyBlock5Info
        {
            public char code;
            public DateTime CreateDate;
        }
        /// <summary>
        /// The leading character selects a key byte, and the other four base-36 characters give a
        /// number whose low three bytes are unmasked with that byte. Returns null on blank input,
        /// on an unknown leading character (IndexOf gives -1 and the list index throws), on a
        /// character outside the table, or on text that does not parse as a date.
        /// </summary>
        private LicenseKeyBlock5Info LicenseKeyBlock5Decode(string block5)
        {
            if (string.IsNullOrWhiteSpace(block5) == true)
            {
                return null;
            }
            LicenseKeyBlock5Info info = new LicenseKeyBlock5Info();
            try
            {
                char code = block5[0];
                int nPos = listLicenseChar.IndexOf(code);
                byte btKey = listLicenseByte[nPos];
                string value = block5.Substring(1);

                byte[] byteOfDate = BitConverter.GetBytes(DecodeToLong(value));
                // Sets the key's high nibble into the third byte before the XOR, so afterwards
                // every bit of that nibble is cleared whatever the decoded byte held. With key 65
                // (0x41, from A), bit 0x40 ends up 0 and bit 0x01 is flipped.
                byteOfDate[2] = (byte)(byteOfDate[2] | (byte)((int)btKey & 0xF0));

                // Only bytes 0 to 2 are masked; four base-36 characters are at most 1679615, so
                // the higher bytes stay 0.
                for (int i = 0; i < 3 && i < byteOfDate.Length; i++)
                {
                    byteOfDate[i] = (byte)(byteOfDate[i] ^ btKey);
                }
                ulong v = BitConverter.ToUInt64(byteOfDate, 0);
                // Adding 20000000 means the decoded number supplies only the digits after the
                // leading 20 of the eight-digit yyyyMMdd text.
                v = v + 20000000;
                string rawDate = v.ToString();
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // TryParseExact fails, and null is returned, unless the text is exactly eight
                // digits forming a valid year, month and day.
                if (DateTime.TryParseExact(rawDate, "yyyyMMdd", culture, System.Globalization.DateTimeStyles.None, out info.CreateDate) == false)
                {
                    return null;
                }
                info.code = code;
            }
            catch (Exception)
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// Result of decoding the third license-key block: the leading character, the full base-36
        /// value and that value's eight BitConverter bytes.
        /// </summary>
        private class LicenseKeyBlock3Info
        {
            public char code;
            public ulong uValue;
            public byte[] btValue;
        }
        /// <summary>
        /// Reads the four characters after the leading one as a base-36 number and keeps both the
        /// number and its bytes. The leading character is stored but not used as a key. Logs the
        /// value to the console and returns null on blank input or any character outside the table.
        /// </summary>
        private LicenseKeyBlock3Info LicenseKeyBlock3Decode(string block3)
        {
            if (string.IsNullOrWhiteSpace(block3) == true)
            {
                return null;
            }
            LicenseKeyBlock3Info info = new LicenseKeyBlock3Info();
            try
            {
                char code = block3[0];
                string value = block3.Substring(1);
                info.uValue = DecodeToLong(value);
                info.btValue = BitConverter.GetBytes(info.uValue);
                info.code = code;
                Console.WriteLine("Block3:" + info.uValue.ToString());
            }
            catch (Exception)
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// Same shape as the third-block result, filled from the fourth block.
        /// </summary>
        private class LicenseKeyBlock4Info
        {
            public char code;
            public ulong uValue;
            public byte[] btValue;
        }

        /// <summary>
        /// Same decoding as LicenseKeyBlock3Decode, applied to the fourth block and logged under
        /// its own label.
        /// </summary>
        private LicenseKeyBlock4Info LicenseKeyBlock4Decode(string block4)
        {
            if (string.IsNullOrWhiteSpace(block4) == true)
            {
                return null;
            }
            LicenseKeyBlock4Info info = new LicenseKeyBlock4Info();
            try
            {
                char code = block4[0];
                string value = block4.Substring(1);
                info.uValue = DecodeToLong(value);
                info.btValue = BitConverter.GetBytes(info.uValue);
                info.code = code;
                Console.WriteLine("Block4:" + info.uValue.ToString());
            }
            catch (Exception)
            {
                return null;
            }
            return info;
        }

        /// <summary>
        /// Requires exactly five blocks of exactly five characters and decodes them in order into
        /// product code, partner code, two partial ids and a creation date. Any failure, from a bad
        /// shape to an unknown character or an invalid date, returns null instead of a partly
        /// filled result.
        /// </summary>
        public LicenseDecodeInfo DecodeLicenseKey(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey) == true)
            {
                return null;
            }
            string[] list = licenseKey.Split('-');
            if (list.Length != 5)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(list[0]) == true ||
                 string.IsNullOrWhiteSpace(list[1]) == true ||
                 string.IsNullOrWhiteSpace(list[2]) == true ||
                 string.IsNullOrWhiteSpace(list[3]) == true ||
                 string.IsNullOrWhiteSpace(list[4]) == true ||
                 list[0].Length != 5 ||
                 list[1].Length != 5 ||
                 list[2].Length != 5 ||
                 list[3].Length != 5 ||
                 list[4].Length != 5)
            {
                return null;
            }
            LicenseDecodeInfo decodeInfo = new LicenseDecodeInfo();
            try
            {
                // Block 1: the leading character's table index was added to the product number
                // when the code was built, so it is subtracted here. For 5000C, 000C reads as 12,
                // the index of 5 is 5, and the product code becomes 7, padded to 0007.
                string value = list[0].Substring(1);
                ulong v = DecodeToLong(value);
                ulong index = (ulong)listLicenseChar.IndexOf(list[0][0]);
                v = v - index;

                decodeInfo.ProductCode = LongToRestNum(v).PadLeft(4, '0');

                // Block 2 unmasks the two low bytes with the leading character's key byte and
                // keeps only those 16 bits, so the partner code is at most 1EKF in base 36;
                // shorter values are padded to three characters.
                int nPos = listLicenseChar.IndexOf(list[1][0]);
                byte btKey = listLicenseByte[nPos];
                value = list[1].Substring(1);
                v = DecodeToLong(value);
                byte[] byteOfv = BitConverter.GetBytes(v);
                for (int i = 0; i < byteOfv.Length && i < 2; i++)
                {
                    byteOfv[i] = (byte)(byteOfv[i] ^ btKey);
                }
                v = (ulong)byteOfv[0] | ((ulong)byteOfv[1] << 8);
                decodeInfo.PartnerCode = LongToRestNum(v).PadLeft(3, '0');

                var infoOfPartialId = LicenseKeyBlock3Decode(list[2]);
                if (infoOfPartialId == null)
                {
                    return null;
                }
                // The casts keep the low 32 bits, while the byte arrays keep all eight bytes of
                // each value.
                decodeInfo.uPartialId = (uint)infoOfPartialId.uValue;
                decodeInfo.btPartialId = infoOfPartialId.btValue;
                // block 4
                var infoOfPartialId2 = LicenseKeyBlock4Decode(list[3]);
                if (infoOfPartialId2 == null)
                {
                    return null;
                }
                decodeInfo.uPartialId2 = (uint)infoOfPartialId2.uValue;
                decodeInfo.btPartialId2 = infoOfPartialId2.btValue;
                // block 5
                var infoOfkeyDateCode = LicenseKeyBlock5Decode(list[4]);
                if (infoOfkeyDateCode == null)
                {
                    return null;
                }
                // The creation date is stored twice, as a file-time number and as a DateTime.
                decodeInfo.utcTime = infoOfkeyDateCode.CreateDate.ToFileTimeUtc();
                decodeInfo.Created = infoOfkeyDateCode.CreateDate;
            }
            catch (Exception)
            {
                return null;
            }
            return decodeInfo;
        }

        /// <summary>
        /// Segments 4 and 5 carry the machine bytes; segment 3 carries the platform, the major OS
        /// version and the last three serial characters; segment 2 the masked partial id; and
        /// segment 1 the offset product code. Also fills the request's host, user, OS and
        /// product-id fields. Returns null when no address lookup gives entries. A serial shorter
        /// than three characters, or an OS version without a dot, throws from Substring.
        /// </summary>
        public RequestInfo EncodeRequestCode(LicenseWebAPI.Controllers.Models.LicenseDecodeInfo licenseInfo)
        {
            RequestInfo request = new RequestInfo();
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            Dictionary<string, byte[]> dicMacAddress = null;
            // Tries three address lookups in turn, falling back only when the previous one returns
            // null or an empty dictionary.
            dicMacAddress = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
            if (dicMacAddress == null || dicMacAddress.Count == 0)
            {
                dicMacAddress = NetworkUtil.GetUpIp4AndPhysicalAddress();
                if (dicMacAddress == null || dicMacAddress.Count == 0)
                {
                    dicMacAddress = NetworkUtil.GetIp4AndPhysicalAddress();
                }
            }
            if (dicMacAddress == null || dicMacAddress.Count == 0)
            {
                return null;
            }
            var hostInfoModel = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
            request.DeviceAbout = hostInfoModel;
            string machineMac = dicMacAddress.First().Key;
            byte[] byteMac = null;
            // Machine bytes from LicenseEnvironment take precedence when at least six are present;
            // otherwise the first address entry's bytes are used. The packing below reads six
            // bytes.
            if (LicenseEnvironment.ByteMachineCodes.Count >= 6)
            {
                byteMac = LicenseEnvironment.ByteMachineCodes.ToArray();
            }
            else
            {
                byteMac = dicMacAddress.First().Value;
            }

            string[] reqSegment = new string[5] { "", "", "", "", "" };

            // Seeded with the current millisecond, 0 to 999; both random offsets below come from
            // this one generator.
            Random rnd = new Random(DateTime.Now.Millisecond);
            // Packs the first six machine bytes little-endian into a 48-bit number. Its base-36
            // form has at most ten characters, enough for two five-character segments.
            ulong ackShort = ((ulong)byteMac[0] | ((ulong)byteMac[1] << 8) | ((ulong)byteMac[2] << 16) | ((ulong)byteMac[3] << 24) | ((ulong)byteMac[4] << 32) | ((ulong)byteMac[5] << 40));
            var strings = LongToRestNum(ackShort).SplitStepPadLeft(5, '0');
            // Two pieces fill segments 5 and 4 in that order; a single piece goes to segment 5,
            // and segment 4 becomes 00000.
            if (strings.Count() == 2)
            {
                reqSegment[4] = strings.ElementAt(0);
                reqSegment[3] = strings.ElementAt(1);
            }
            else
            {
                reqSegment[4] = strings.ElementAt(0);
                reqSegment[3] = "".PadLeft(5, '0');
            }

            // The machine id is the uppercase hex of every byte used, which can be more than six
            // when LicenseEnvironment supplies more.
            request.TargetMachineId = string.Join("", byteMac.Select(x => x.ToString("X2")));

            var os = Environment.OSVersion;
            request.TargetName = Environment.MachineName;
            request.TargetUsername = Environment.UserName;
            string segment3 = "";
            // The platform enum's numeric value indexes the character table, giving one character.
            segment3 += (listLicenseChar[(int)os.Platform]).ToString();

            Dictionary<string, string> dicOsVersion = HardwareInfo.GetOSInformation();
            request.TargetOS = dicOsVersion.FirstOrDefault(x => (x.Key == "Caption")).Value;
            string currentOSName = dicOsVersion.FirstOrDefault(x => (x.Key == "Version")).Value;
            // The major version is the number before the first dot, written as one table
            // character, so 10 becomes A. Values from 36 to 255 land on repeated entries and read
            // back as smaller numbers.
            int dotPos = currentOSName.IndexOf(".");
            int iCurrentOSVersion = int.Parse(currentOSName.Substring(0, dotPos));
            segment3 += (listLicenseChar[iCurrentOSVersion]).ToString();

            string OsSerialNumber = HardwareInfo.GetOSSerialNumber();
            // Device ids from LicenseEnvironment, read as UTF-8, replace the OS serial number
            // whenever any are present.
            if (LicenseEnvironment.ByteDeviceIds.Count > 0)
            {
                OsSerialNumber = Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
            }
            request.TargetProductId = OsSerialNumber;
            string osSerialNumber = request.TargetProductId.Substring(request.TargetProductId.Length - 3, 3);
            segment3 += osSerialNumber;
            reqSegment[2] = segment3;
            // segment 2
            int rand2 = rnd.Next(1, 35);
            char luckChar = listLicenseChar.ElementAt(rand2);
            byte luckByte = listLicenseByte[rand2];
            byte[] arrMaskBtPartial = (byte[])licenseInfo.btPartialId.Clone();
            for (int i = 0; i <= 1; i++)
            {
                arrMaskBtPartial[i] = (byte)(arrMaskBtPartial[i] ^ luckByte);
            }
            // The two masked bytes form a 16-bit number whose base-36 form is at most four
            // characters, so padding to four and adding the key character gives five.
            ulong uShortPhase1 = (ulong)(((ulong)arrMaskBtPartial[0])) | (((ulong)arrMaskBtPartial[1]) << 8);
            string numLoc = LongToRestNum(uShortPhase1);
            reqSegment[1] = luckChar.ToString() + numLoc.PadLeft(4, '0');
            reqSegment[1] = reqSegment[1].PadLeft(5, luckChar);
            // first segment
            ulong uValue = DecodeToLong(licenseInfo.ProductCode);
            int rand = rnd.Next(1, 35);
            ulong finalShort = (ulong)rand;
            char luckChar2 = listLicenseChar.ElementAt((int)finalShort);
            uValue = uValue + finalShort;
            reqSegment[0] = luckChar2.ToString() + LongToRestNum(uValue).PadLeft(4, '0');
            request.RequestCode = string.Join("-", reqSegment);
            return request;
        }
        /// <summary>
        /// Reverses EncodeRequestCode's layout after checking for five blocks of five characters.
        /// It has no catch, so a character outside the table makes DecodeToLong throw
        /// LicenseScriptException to the caller, and an unknown leading character in block 2 fails
        /// on the list index.
        /// </summary>
        public LicenseWebAPI.Controllers.Models.RequestCodeModel DecodeRequestCode(string reqCode)
        {
            if (string.IsNullOrWhiteSpace(reqCode) == true)
            {
                return null;
            }
            string[] list = reqCode.Split('-');
            if (list.Length != 5)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(list[0]) == true ||
                 string.IsNullOrWhiteSpace(list[1]) == true ||
                 string.IsNullOrWhiteSpace(list[2]) == true ||
                 string.IsNullOrWhiteSpace(list[3]) == true ||
                 string.IsNullOrWhiteSpace(list[4]) == true ||
                 list[0].Length != 5 ||
                 list[1].Length != 5 ||
                 list[2].Length != 5 ||
                 list[3].Length != 5 ||
                 list[4].Length != 5)
            {
                return null;
            }
            // Segments 4 and 5 read as one ten-character base-36 number give back the packed
            // machine bytes. MachineCode shows the first six of them in hex, while ByteMachineCode
            // keeps all eight.
            string str4 = list[3] + list[4];
            byte[] bytes4 = BitConverter.GetBytes(DecodeToLong(str4));
            LicenseWebAPI.Controllers.Models.RequestCodeModel requestCode = new LicenseWebAPI.Controllers.Models.RequestCodeModel();
            // Undoes the random offset that segment 1 added to the product number.
            string value = list[0].Substring(1);
            ulong v = DecodeToLong(value);
            ulong index = (ulong)listLicenseChar.IndexOf(list[0][0]);
            v = v - index;

            requestCode.ProductCode = LongToRestNum(v).PadLeft(4, '0');

            // Unmasks the two low bytes of block 2 with the leading character's key byte.
            // btPartialId receives the whole eight-byte array, with only its first two bytes
            // unmasked.
            int nPos = listLicenseChar.IndexOf(list[1][0]);
            byte btKey = listLicenseByte[nPos];
            value = list[1].Substring(1);
            v = DecodeToLong(value);
            byte[] byteOfv = BitConverter.GetBytes(v);
            for (int i = 0; i < 2 && i < byteOfv.Length; i++)
            {
                byteOfv[i] = (byte)(byteOfv[i] ^ btKey);
            }
            v = (ulong)byteOfv[0] | ((ulong)byteOfv[1] << 8);


            requestCode.uPartialId = (uint)v;
            requestCode.btPartialId = byteOfv;
            // The first two characters of block 3 turn back into the platform and major-version
            // numbers by table index, and its last three characters are the serial suffix.
            requestCode.TargetOS = listLicenseChar.IndexOf(list[2].ElementAt(0));
            requestCode.TargetOSVer = listLicenseChar.IndexOf(list[2].ElementAt(1));
            requestCode.TargetSerialNo = list[2].Substring(2);
            requestCode.MachineCode = $"{bytes4[0]:X2}{bytes4[1]:X2}{bytes4[2]:X2}{bytes4[3]:X2}{bytes4[4]:X2}{bytes4[5]:X2}";
            requestCode.ByteMachineCode = bytes4;
            return requestCode;
        }

        /// <summary>
        /// Decodes an activation code against a decoded request code's machine bytes. The last five
        /// characters of their base-36 form act as keys: the third-from-last, second-to-last and
        /// last must lead blocks 1, 2 and 4, or null is returned. The fourth- and fifth-from-last
        /// give the bytes that unmask the partial id, which in turn unmasks blocks 2 and 3; blocks
        /// 4 and 5 give the activation time that the expiry date is derived from.
        /// </summary>
        public ActiveCodeDecodeInfo DecodeActivationCode(string activeCode, LicenseWebAPI.Controllers.Models.RequestCodeModel requestCodeModel)
        {
            if (string.IsNullOrWhiteSpace(activeCode) == true)
            {
                return null;
            }
            // ByteMachineCode must hold at least six bytes, and the packed value must need five or
            // more base-36 characters (at least 36^4), or the ElementAt calls below throw.
            ulong ackShort = ((ulong)requestCodeModel.ByteMachineCode[0] |
                ((ulong)requestCodeModel.ByteMachineCode[1] << 8) |
                ((ulong)requestCodeModel.ByteMachineCode[2] << 16) |
                ((ulong)requestCodeModel.ByteMachineCode[3] << 24) |
                ((ulong)requestCodeModel.ByteMachineCode[4] << 32) |
                ((ulong)requestCodeModel.ByteMachineCode[5] << 40));
            string ackStringLoc = LongToRestNum(ackShort);
            string[] list = activeCode.Split('-');
            if (list.Length != 5)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(list[0]) == true ||
                 string.IsNullOrWhiteSpace(list[1]) == true ||
                 string.IsNullOrWhiteSpace(list[2]) == true ||
                 string.IsNullOrWhiteSpace(list[3]) == true ||
                 string.IsNullOrWhiteSpace(list[4]) == true ||
                 list[0].Length != 5 ||
                 list[1].Length != 5 ||
                 list[2].Length != 5 ||
                 list[3].Length != 5 ||
                 list[4].Length != 5)
            {
                return null;
            }
            ActiveCodeDecodeInfo activeCodeDecodeInfo = new ActiveCodeDecodeInfo();
            activeCodeDecodeInfo.btPartialId = new byte[2];
            // block 1
            int iPayLoadPos = listLicenseChar.IndexOf(ackStringLoc.ElementAt(ackStringLoc.Length - 3));
            byte btPayLoadpKey = listLicenseByte[iPayLoadPos];
            char plauloadKey = listLicenseChar[iPayLoadPos];
            iPayLoadPos = listLicenseChar.IndexOf(ackStringLoc.ElementAt(ackStringLoc.Length - 4));
            byte btPlayLoadKey = listLicenseByte[iPayLoadPos];
            char plauloadKey2 = listLicenseChar[iPayLoadPos];
            iPayLoadPos = listLicenseChar.IndexOf(ackStringLoc.ElementAt(ackStringLoc.Length - 5));
            byte btPlayLoadKey2 = listLicenseByte[iPayLoadPos];
            char plauloadKey3 = listLicenseChar[iPayLoadPos];
            string value = list[0].Substring(1);
            char plauloadKey4 = list[0][0];
            int iPLoad = listLicenseChar.IndexOf(plauloadKey4);
            byte btPLoad = listLicenseByte[iPLoad];
            if (plauloadKey4 != plauloadKey)
            {
                return null;
            }
            // The first partial-id byte is unmasked with the key from the fourth-from-last
            // character, and the second with the key from the fifth-from-last.
            byte[] bytes = BitConverter.GetBytes(DecodeToLong(value));
            bytes[0] = (byte)(bytes[0] ^ btPlayLoadKey);
            bytes[1] = (byte)(bytes[1] ^ btPlayLoadKey2);
            activeCodeDecodeInfo.btPartialId[0] = bytes[0];
            activeCodeDecodeInfo.btPartialId[1] = bytes[1];
            activeCodeDecodeInfo.uPartialId = (uint)(bytes[0] | (((uint)bytes[1]) << 8));
            // block 2
            char xormKey = list[1][0];
            int iXor = listLicenseChar.IndexOf(xormKey);
            byte btXor = listLicenseByte[iXor];
            if (xormKey != ackStringLoc.ElementAt(ackStringLoc.Length - 2))
            {
                return null;
            }
            value = list[1].Substring(1);
            // Block 2: after the XOR with the partial id bytes, the whole 64-bit value is cast to
            // int as the channel count. The leading character only has to match; its key byte is
            // not applied.
            byte[] bytesActiveData = (byte[])BitConverter.GetBytes(DecodeToLong(value)).Clone();
            bytesActiveData[0] = (byte)(bytesActiveData[0] ^ activeCodeDecodeInfo.btPartialId[0]);
            bytesActiveData[1] = (byte)(bytesActiveData[1] ^ activeCodeDecodeInfo.btPartialId[1]);
            var merFactor = BitConverter.ToUInt64(bytesActiveData, 0);
            activeCodeDecodeInfo.Channels = (int)merFactor;
            // block 3
            string valueOfLicenseFlag = list[2].Substring(1);
            char xormKey3 = list[2][0];
            int iXor3 = listLicenseChar.IndexOf(xormKey3);
            byte btXor3 = listLicenseByte[iXor3];
            byte[] bytesLicenseFlag = (byte[])BitConverter.GetBytes(DecodeToLong(valueOfLicenseFlag)).Clone();
            bytesLicenseFlag[0] = (byte)(bytesLicenseFlag[0] ^ activeCodeDecodeInfo.btPartialId[0]);
            bytesLicenseFlag[1] = (byte)(bytesLicenseFlag[1] ^ activeCodeDecodeInfo.btPartialId[1]);
            activeCodeDecodeInfo.ExpireDays = bytesLicenseFlag[0];
            activeCodeDecodeInfo.ExpireTypeId = bytesLicenseFlag[1];
            activeCodeDecodeInfo.LicenseTypeId = (byte)iXor3;
            // block 4 & 5
            char xormKey2 = list[3][0];
            if (xormKey2 != ackStringLoc.ElementAt(ackStringLoc.Length - 1))
            {
                return null;
            }
            // Blocks 4 and 5 join into nine base-36 characters: the four after block 4's key
            // character plus all five of block 5.
            string valueOfseconds = list[3].Substring(1);
            string valueOfActiveDate = list[4];
            string valueOfActiveSeconds = valueOfseconds + valueOfActiveDate;
            byte[] bytesSecondsActive = BitConverter.GetBytes(DecodeToLong(valueOfActiveSeconds));
            int iXor2 = listLicenseChar.IndexOf(xormKey2);
            byte btXor2 = listLicenseByte[iXor2];
            // Only the low five bytes are unmasked, with the key byte of block 4's leading
            // character.
            for (int i = 0; i < 5; i++)
            {
                bytesSecondsActive[i] = (byte)(bytesSecondsActive[i] ^ btXor2);
            }
            // The value counts seconds; multiplying by 10000000 gives the 100-nanosecond units
            // FromFileTimeUtc expects, which returns a UTC DateTime.
            DateTime tm = DateTime.FromFileTimeUtc((long)BitConverter.ToUInt64(bytesSecondsActive, 0) * 10000000L);
            activeCodeDecodeInfo.ActiveDate = tm;
            // Expiry stays at the activation date for any type not matched below. Day, month and
            // year types, and their trial variants, add ExpireDays in that unit, so 3 with a month
            // type gives three months later; the permanent type adds 100 years.
            activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate;
            if (activeCodeDecodeInfo.ExpireTypeId == (int)LicenseWebAPI.Value.LicenseExpirationType.DayType ||
                activeCodeDecodeInfo.ExpireTypeId == (int)LicenseWebAPI.Value.LicenseExpirationType.AdvanceTrialType)
            {
                activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddDays(activeCodeDecodeInfo.ExpireDays);
            }
            else if (activeCodeDecodeInfo.ExpireTypeId == (int)LicenseWebAPI.Value.LicenseExpirationType.MonthType ||
                activeCodeDecodeInfo.ExpireTypeId == (int)LicenseWebAPI.Value.LicenseExpirationType.AdvanceTrialMonthType)
            {
                activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddMonths((int)activeCodeDecodeInfo.ExpireDays);
            }
            else if (activeCodeDecodeInfo.ExpireTypeId == (int)LicenseWebAPI.Value.LicenseExpirationType.YearType ||
                activeCodeDecodeInfo.ExpireTypeId == (int)LicenseWebAPI.Value.LicenseExpirationType.AdvanceTrialYearType)
            {
                activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddYears((int)activeCodeDecodeInfo.ExpireDays);
            }
            else if (activeCodeDecodeInfo.ExpireTypeId == (int)LicenseWebAPI.Value.LicenseExpirationType.PermanentType)
            {
                activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddYears(100);
            }
            return activeCodeDecodeInfo;
        }

        /// <summary>
        /// Writes a number in base 36 by recursion: the remainder picks the last character, and the
        /// quotient, when above zero, is written in front. For 100 the quotient is 2 and the
        /// remainder 28, giving 2S; 0 gives the single character 0.
        /// </summary>
        private string LongToRestNum(ulong source)
        {
            string des = "";
            ulong res = source % numberform;
            ulong quotient = source / numberform;
            des += listLicenseChar.ElementAt((int)res).ToString();
            if (quotient > 0)
            {
                des = LongToRestNum(quotient) + des;
            }
            return des;
        }
        /// <summary>
        /// Sums each character's table index times 36 raised to its distance from the end, so 2S
        /// gives 2*36 + 28 = 100 and an empty string gives 0. Powers are doubles, exact for the
        /// strings of up to ten characters read here. A character missing from the table, such as a
        /// lowercase letter, throws LicenseScriptException with the wrong-license message.
        /// </summary>
        private ulong DecodeToLong(string encStr)
        {
            ulong ulRst = 0;
            double dVal = numberform;
            var arr = encStr.ToCharArray();
            for (int i = 0; i < encStr.Length; i++)
            {
                char c1 = encStr[i];
                dVal = numberform;
                dVal = Math.Pow(numberform, (encStr.Length - 1 - i));
                if (listLicenseChar.Contains(encStr[i]) == false)
                {
                    throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message((int)LicenseClientCS.ErrorCode.ErrorCode_Sys_Wrong_License));
                }
                double n = (double)(listLicenseChar.IndexOf(encStr[i]) * dVal);
                ulRst += (ulong)n;
            }
            return ulRst;
        }
    }

    /// <summary>
    /// Treats two license models as equal when they are the same reference, or both are non-null
    /// with equal LicenseKey strings, compared ordinally by the == operator.
    /// </summary>
    class LicenseInfoModelCompare : IEqualityComparer<LicenseInfoModel>
    {
        public bool Equals(LicenseInfoModel x, LicenseInfoModel y)
        {
            //Check whether the compared objects reference the same data. 
            if (Object.ReferenceEquals(x, y)) return true;

            //Check whether any of the compared objects is null. 
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                return false;

            return x.LicenseKey == y.LicenseKey;
        }

        /// <summary>
        /// Combines the LicenseKey hash and the ExpireDate hash with XOR.
        /// </summary>
        public int GetHashCode(LicenseInfoModel infoModel)
        {
            //Check whether the object is null 
            if (Object.ReferenceEquals(infoModel, null)) return 0;

            //Get hash code for the licenseKey field if it is not null. 
            int hashLicenseKey = infoModel.LicenseKey == null ? 0 : infoModel.LicenseKey.GetHashCode();

            //Get hash code for the expireDate field. 
            int hashExpireDate = infoModel.ExpireDate == null ? 0 : infoModel.ExpireDate.GetHashCode();

            //Calculate the hash code for the object. 
            return hashLicenseKey ^ hashExpireDate;
        }

    }
}

/*
 * Converts between base-36 text and numbers to decode five-group license keys, build and decode
 * request codes that carry a machine's hardware address and OS traits, and decode activation codes
 * checked against that request. The constructor fills two parallel lookup lists that every method
 * shares: a character's first index is its base-36 digit, and the byte at that index serves as an
 * XOR mask. LongToRestNum and DecodeToLong are the codec under all the other methods. A request
 * code from EncodeRequestCode is read back by DecodeRequestCode, and the RequestCodeModel it
 * returns supplies the machine bytes DecodeActivationCode needs to check and unmask an activation
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;
using LicenseClientCS;
using LicenseClientCS.Local;
using LicenseWebAPI.Controllers.Models;

namespace LicenseWebAPI.Local
{
	// Token: 0x02000016 RID: 22
	internal class LicenseHelper
	{
		// Token: 0x04000417 RID: 1047
		List<char> listLicenseChar = new List<char>();

		// Token: 0x04000420 RID: 1056
		List<byte> listLicenseByte = new List<byte>();

		// Token: 0x04000504 RID: 1284
		private uint numberform;

		// Token: 0x060002A0 RID: 672 RVA: 0x000289D4 File Offset: 0x00026BD4
		public LicenseHelper()
		{
			this.listLicenseChar.Clear();
			this.listLicenseByte.Clear();
			int j = 0;

			// Repeats the 36-entry pattern of ten digits then twenty-six letters until there are
			// 256 entries (seven full passes make 252, then '0' to '3'). IndexOf therefore always
			// lands in the first pass, at 0 to 35, where digit d pairs with byte 30+d and a letter
			// pairs with its own character code.
			while (j < 256)
			{
				for (int i = 0; i < 10 && j < 256; i++)
				{
					j++;
					this.listLicenseByte.Add((byte)(30 + i));
					this.listLicenseChar.Add((char)(48 + i));
				}
				for (int i = 0; i < 26 && j < 256; i++)
				{
					j++;
					this.listLicenseByte.Add((byte)(65 + i));
					this.listLicenseChar.Add((char)(65 + i));
				}
			}
			// Radix used by LongToRestNum and DecodeToLong; it equals the number of distinct
			// characters in the table.
			this.numberform = 36U;
		}

		// Token: 0x060002A1 RID: 673 RVA: 0x00028B00 File Offset: 0x00026D00
		private LicenseKeyBlock5Info LicenseKeyBlock5Decode(string block5)
		{
			// Returns null for blank input and for any failure inside the try, including a lead
			// character not in the table: IndexOf gives -1 and the byte list indexer throws.
			if (string.IsNullOrWhiteSpace(block5))
			{
				return null;
			}
			LicenseKeyBlock5Info licenseKeyBlock5Info = new LicenseKeyBlock5Info();
			try
			{
				// The lead character selects the mask byte b. The other four characters are base
				// 36, so their value is at most 36^4 - 1 = 1,679,615, which fits in the low three
				// bytes.
				char c = block5[0];
				int index = listLicenseChar.IndexOf(c);
				byte b = listLicenseByte[index];
				string text = block5.Substring(1);
				byte[] bytes = BitConverter.GetBytes(DecodeToLong(text));
				// The high nibble of b is ORed into the third byte before the XOR, so the
				// unmasking runs over that modified byte; swapping these two steps changes the
				// result.
				bytes[2] |= (byte)(b & (byte)240);
				for (int i = 0; i < 3 && i < bytes.Length; i++)
				{
					bytes[i] = (byte)(bytes[i] ^ b);
				}
				// Adding 20000000 gives an eight-digit number that must parse as yyyyMMdd in the
				// current culture, otherwise the block is rejected.
				ulong num = BitConverter.ToUInt64(bytes, 0) + 20000000uL;
				string value = num.ToString();
				System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentCulture;
				if (!DateTime.TryParseExact(value, "yyyyMMdd", currentCulture, System.Globalization.DateTimeStyles.None, out licenseKeyBlock5Info.CreateDate))
				{
					return null;
				}
				licenseKeyBlock5Info.code = c;
			}
			catch (Exception)
			{
				return null;
			}
			return licenseKeyBlock5Info;
		}

		// Token: 0x060002A2 RID: 674 RVA: 0x00028BDC File Offset: 0x00026DDC
		private LicenseKeyBlock3Info LicenseKeyBlock3Decode(string block3)
		{
			// Decodes the four characters after the lead as base 36 and keeps both the number and
			// its eight little-endian bytes; the lead character is stored but not checked.
			if (string.IsNullOrWhiteSpace(block3))
			{
				return null;
			}
			LicenseKeyBlock3Info licenseKeyBlock3Info = new LicenseKeyBlock3Info();
			try
			{
				char c = block3[0];
				string text = block3.Substring(1);
				string num1 = text;
				licenseKeyBlock3Info.uValue = DecodeToLong(num1);
				licenseKeyBlock3Info.btValue = BitConverter.GetBytes(licenseKeyBlock3Info.uValue);
				licenseKeyBlock3Info.code = c;
				Console.WriteLine("Block3:" + licenseKeyBlock3Info.uValue.ToString());
			}
			catch (Exception)
			{
				return null;
			}
			return licenseKeyBlock3Info;
		}

		// Token: 0x060002A3 RID: 675 RVA: 0x00028C74 File Offset: 0x00026E74
		private LicenseKeyBlock4Info LicenseKeyBlock4Decode(string block4)
		{
			// Same steps as LicenseKeyBlock3Decode, applied to the fourth group of the key.
			if (string.IsNullOrWhiteSpace(block4))
			{
				return null;
			}
			LicenseKeyBlock4Info licenseKeyBlock4Info = new LicenseKeyBlock4Info();
			try
			{
				char c = block4[0];
				string text = block4.Substring(1);
				string num1 = text;
				licenseKeyBlock4Info.uValue = DecodeToLong(num1);
				licenseKeyBlock4Info.btValue = BitConverter.GetBytes(licenseKeyBlock4Info.uValue);
				licenseKeyBlock4Info.code = c;
				Console.WriteLine("Block4:" + licenseKeyBlock4Info.uValue.ToString());
			}
			catch (Exception)
			{
				return null;
			}
			return licenseKeyBlock4Info;
		}

		// Token: 0x060002A4 RID: 676 RVA: 0x00028D0C File Offset: 0x00026F0C
		public LicenseDecodeInfo DecodeLicenseKey(string licenseKey)
		{
			if (string.IsNullOrWhiteSpace(licenseKey))
			{
				return null;
			}
			// The key must be exactly five dash-separated groups of five non-blank characters;
			// anything else returns null.
			string[] array = licenseKey.Split('-');
			if (array.Length != 5)
			{
				return null;
			}
			if (string.IsNullOrWhiteSpace(array[0]) || string.IsNullOrWhiteSpace(array[1]) || string.IsNullOrWhiteSpace(array[2]) || string.IsNullOrWhiteSpace(array[3]) || string.IsNullOrWhiteSpace(array[4]) || array[0].Length != 5 || array[1].Length != 5 || array[2].Length != 5 || array[3].Length != 5 || array[4].Length != 5)
			{
				return null;
			}
			LicenseDecodeInfo licenseDecodeInfo = new LicenseDecodeInfo();
			try
			{
				// The lead character's digit value was added to the product code when it was
				// encoded, so it is subtracted here. For example, lead '5' with '0017' gives 43 -
				// 5 = 38, printed as '0012'.
				string text = array[0].Substring(1);
				string num1 = text;
				ulong num = DecodeToLong(num1);
				char c = array[0][0];
				int index = listLicenseChar.IndexOf(c);
				ulong num2 = (ulong)index;
				num -= num2;
				licenseDecodeInfo.ProductCode = LongToRestNum(num).PadLeft(4, '0');
				char c2 = array[1][0];
				int index2 = listLicenseChar.IndexOf(c2);
				// Only the low two bytes are unmasked with the lead character's table byte and
				// kept, so the partner code is a 16-bit value of at most four base-36 digits.
				byte b = listLicenseByte[index2];
				string text2 = array[1].Substring(1);
				string num3 = text2;
				ulong num4 = DecodeToLong(num3);
				byte[] bytes = BitConverter.GetBytes(num4);
				for (int i = 0; i < bytes.Length && i < 2; i++)
				{
					bytes[i] = (byte)(bytes[i] ^ b);
				}
				num4 = (ulong)bytes[0] | (ulong)bytes[1] << 8;
				licenseDecodeInfo.PartnerCode = LongToRestNum(num4).PadLeft(3, '0');
				// Groups three to five each return null on failure, and a null from any one of
				// them aborts the whole decode.
				LicenseKeyBlock3Info licenseKeyBlock3Info = LicenseKeyBlock3Decode(array[2]);
				if (licenseKeyBlock3Info == null)
				{
					return null;
				}
				licenseDecodeInfo.uPartialId = (uint)licenseKeyBlock3Info.uValue;
				licenseDecodeInfo.btPartialId = licenseKeyBlock3Info.btValue;
				LicenseKeyBlock4Info licenseKeyBlock4Info = LicenseKeyBlock4Decode(array[3]);
				if (licenseKeyBlock4Info == null)
				{
					return null;
				}
				licenseDecodeInfo.uPartialId2 = (uint)licenseKeyBlock4Info.uValue;
				licenseDecodeInfo.btPartialId2 = licenseKeyBlock4Info.btValue;
				LicenseKeyBlock5Info licenseKeyBlock5Info = LicenseKeyBlock5Decode(array[4]);
				if (licenseKeyBlock5Info == null)
				{
					return null;
				}
				licenseDecodeInfo.utcTime = licenseKeyBlock5Info.CreateDate.ToFileTimeUtc();
				licenseDecodeInfo.Created = licenseKeyBlock5Info.CreateDate;
			}
			catch (Exception)
			{
				return null;
			}
			return licenseDecodeInfo;
		}

		// Token: 0x060002A5 RID: 677 RVA: 0x00028FB8 File Offset: 0x000271B8
		public RequestInfo EncodeRequestCode(LicenseDecodeInfo licenseInfo)
		{
			RequestInfo requestInfo = new RequestInfo();
			IPGlobalProperties.GetIPGlobalProperties();
			// Tries three address sources in turn, falling through when one yields null or
			// nothing. If all three are empty, there is no machine identity and the method returns
			// null.
			Dictionary<string, byte[]> dictionary2 = NetworkUtil.GetPrimaryIp4AndPhysicalAddress();
			if (dictionary2 == null || dictionary2.Count == 0)
			{
				dictionary2 = NetworkUtil.GetUpIp4AndPhysicalAddress();
				if (dictionary2 == null || dictionary2.Count == 0)
				{
					dictionary2 = NetworkUtil.GetIp4AndPhysicalAddress();
				}
			}
			if (dictionary2 == null || dictionary2.Count == 0)
			{
				return null;
			}
			List<NameParameter> ethernetIp4AndPhysicalAddressInfo = NetworkUtil.GetEthernetIp4AndPhysicalAddressInfo();
			requestInfo.DeviceAbout = ethernetIp4AndPhysicalAddressInfo;
			_ = dictionary2.First().Key;
			byte[] array = null;
			// Machine bytes from LicenseEnvironment take priority when there are at least six of
			// them, because six bytes are packed below; otherwise the first adapter's physical
			// address is used.
			if (LicenseEnvironment.ByteMachineCodes.Count >= 6)
			{
				array = LicenseEnvironment.ByteMachineCodes.ToArray();
			}
			else
			{
				array = dictionary2.First().Value;
			}
			string[] array2 = new string[5]
			{
				"",
				"",
				"",
				"",
				""
			};
			Random random = new Random(DateTime.Now.Millisecond);
			// The six bytes form a 48-bit little-endian number, which has at most ten base-36
			// digits because 36^10 exceeds 2^48. The split pieces fill groups four and three; if
			// there are not exactly two pieces, group three is all zeros.
			ulong num = (ulong)((long)array[0] | ((long)array[1] << 8) | ((long)array[2] << 16) | ((long)array[3] << 24) | ((long)array[4] << 32) | ((long)array[5] << 40));
			string enumerable = LongToRestNum(num);
			IEnumerable<string> enumerable2 = StringExtension.SplitStepPadLeft(enumerable, 5, '0');
			if (enumerable2.Count() == 2)
			{
				array2[4] = enumerable2.ElementAt(0);
				array2[3] = enumerable2.ElementAt(1);
			}
			else
			{
				array2[4] = enumerable2.ElementAt(0);
				array2[3] = "".PadLeft(5, '0');
			}
			// Hex of every machine byte in the array, not just the six packed above.
			requestInfo.TargetMachineId = string.Join("", array.Select((byte x) => x.ToString("X2")));
			OperatingSystem oSVersion = Environment.OSVersion;
			requestInfo.TargetName = Environment.MachineName;
			requestInfo.TargetUsername = Environment.UserName;
			string text = "";
			// The third group starts with the table characters for the platform enum value and the
			// OS major version. For example, Version '10.0.19045' gives index 10, which is 'A'.
			// These are followed by three serial characters, making five in all.
			text += listLicenseChar[(int)oSVersion.Platform];
			Dictionary<string, string> oSInformation = HardwareInfo.GetOSInformation();
			requestInfo.TargetOS = oSInformation.FirstOrDefault((KeyValuePair<string, string> x) => x.Key == "Caption").Value;
			string obj3 = oSInformation.FirstOrDefault((KeyValuePair<string, string> x) => x.Key == "Version").Value;
			int num2 = obj3.IndexOf(".");
			int index = int.Parse(obj3.Substring(0, num2));
			text += listLicenseChar[index];
			string text2 = HardwareInfo.GetOSSerialNumber();
			// Device ids from LicenseEnvironment, read as UTF-8, replace the OS serial number
			// whenever any exist.
			if (LicenseEnvironment.ByteDeviceIds.Count > 0)
			{
				text2 =  Encoding.UTF8.GetString(LicenseEnvironment.ByteDeviceIds.ToArray());
			}

			requestInfo.TargetProductId = text2;
			// The product id needs at least three characters; otherwise Substring throws, and
			// nothing here catches it.
			string text3 = requestInfo.TargetProductId.Substring(requestInfo.TargetProductId.Length - 3, 3);
			text += text3;
			array2[2] = text;
			// Random.Next(1, 35) gives 1 to 34. Because those indices are first occurrences in the
			// table, the decoder's IndexOf on the lead character recovers the same index and
			// therefore the same mask byte.
			int num3 = random.Next(1, 35);
			char arg = listLicenseChar.ElementAt(num3);
			byte arg2 = listLicenseByte[num3];
			// The clone leaves licenseInfo's partial-id bytes untouched. Only the first two bytes
			// are masked, and the 16-bit result needs at most four base-36 digits (65535 is
			// '1EKF').
			byte[] array3 = (byte[])licenseInfo.btPartialId.Clone();
			for (int j = 0; j <= 1; j++)
			{
				array3[j] = (byte)(array3[j] ^ (uint)arg2);
			}
			int num4 = array3[0] | (array3[1] << 8);
			string text4 = LongToRestNum((ulong)num4);
			array2[1] = $"{arg}{text4.PadLeft(4, '0')}";
			array2[1] = array2[1].PadLeft(5, arg);
			// Adds a random offset that the lead character records. For example, product '0012' is
			// 38; with offset 5 that becomes 43, written as '5' followed by '0017'.
			ulong num5 = DecodeToLong(licenseInfo.ProductCode);
			ulong num6 = (ulong)random.Next(1, 35);
			char arg3 = listLicenseChar.ElementAt((int)num6);
			num5 += num6;
			array2[0] = $"{arg3}{LongToRestNum(num5).PadLeft(4, '0')}";
			requestInfo.RequestCode = string.Join("-", array2);
			return requestInfo;
		}

		// Token: 0x060002A6 RID: 678 RVA: 0x000293D4 File Offset: 0x000275D4
		public RequestCodeModel DecodeRequestCode(string reqCode)
		{
			// This method has no catch, so a character outside the table makes DecodeToLong throw
			// LicenseScriptException to the caller.
			if (string.IsNullOrWhiteSpace(reqCode))
			{
				return null;
			}
			string[] array = reqCode.Split('-');
			if (array.Length != 5)
			{
				return null;
			}
			if (string.IsNullOrWhiteSpace(array[0]) || string.IsNullOrWhiteSpace(array[1]) || string.IsNullOrWhiteSpace(array[2]) || string.IsNullOrWhiteSpace(array[3]) || string.IsNullOrWhiteSpace(array[4]) || array[0].Length != 5 || array[1].Length != 5 || array[2].Length != 5 || array[3].Length != 5 || array[4].Length != 5)
			{
				return null;
			}
			// Groups four and three joined give the ten base-36 digits of the machine number. Its
			// eight little-endian bytes are kept, and the first six form the hex MachineCode.
			string inputTxt = array[3] + array[4];
			byte[] bytes = BitConverter.GetBytes(DecodeToLong(inputTxt));
			RequestCodeModel requestCodeModel = new RequestCodeModel();
			string text = array[0].Substring(1);
			string num1 = text;
			ulong num = DecodeToLong(num1);
			char c = array[0][0];
			int index = listLicenseChar.IndexOf(c);
			ulong num2 = (ulong)index;
			// Removes the random offset added by EncodeRequestCode, the same way DecodeLicenseKey
			// reads its first group.
			num -= num2;
			requestCodeModel.ProductCode = LongToRestNum(num).PadLeft(4, '0');
			char c2 = array[1][0];
			int index2 = listLicenseChar.IndexOf(c2);
			byte b = listLicenseByte[index2];
			string text2 = array[1].Substring(1);
			string num3 = text2;
			ulong num4 = DecodeToLong(num3);
			byte[] bytes2 = BitConverter.GetBytes(num4);
			// Reverses the two-byte XOR from EncodeRequestCode. btPartialId keeps all eight bytes,
			// and only the first two are unmasked.
			for (int i = 0; i < 2 && i < bytes2.Length; i++)
			{
				bytes2[i] = (byte)(bytes2[i] ^ b);
			}
			num4 = (ulong)bytes2[0] | ((ulong)bytes2[1] << 8);
			requestCodeModel.uPartialId = (uint)num4;
			requestCodeModel.btPartialId = bytes2;
			// The first two characters of group three are read back as table indices for the
			// platform and the OS major version, and the last three are the serial tail.
			requestCodeModel.TargetOS = listLicenseChar.IndexOf(array[2].ElementAt(0));
			requestCodeModel.TargetOSVer = listLicenseChar.IndexOf(array[2].ElementAt(1));
			requestCodeModel.TargetSerialNo = array[2].Substring(2);
			requestCodeModel.MachineCode = $"{bytes[0]:X2}{bytes[1]:X2}{bytes[2]:X2}{bytes[3]:X2}{bytes[4]:X2}{bytes[5]:X2}";
			requestCodeModel.ByteMachineCode = bytes;
			return requestCodeModel;
		}

		// Token: 0x060002A7 RID: 679 RVA: 0x000296C4 File Offset: 0x000278C4
		public ActiveCodeDecodeInfo DecodeActivationCode(string activeCode, RequestCodeModel requestCodeModel)
		{
			// requestCodeModel must carry at least six machine bytes, normally from
			// DecodeRequestCode. They are rebuilt into the same base-36 string the request code
			// held, and its last five characters bind the activation code to that machine.
			if (string.IsNullOrWhiteSpace(activeCode))
			{
				return null;
			}
			ulong num = (ulong)((long)requestCodeModel.ByteMachineCode[0] | ((long)requestCodeModel.ByteMachineCode[1] << 8) | ((long)requestCodeModel.ByteMachineCode[2] << 16) | ((long)requestCodeModel.ByteMachineCode[3] << 24) | ((long)requestCodeModel.ByteMachineCode[4] << 32) | ((long)requestCodeModel.ByteMachineCode[5] << 40));
		    var machineCodeString = LongToRestNum(num);
            string[] array = activeCode.Split('-');
			if (array.Length != 5)
			{
				return null;
			}
			if (string.IsNullOrWhiteSpace(array[0]) || string.IsNullOrWhiteSpace(array[1]) || string.IsNullOrWhiteSpace(array[2]) || string.IsNullOrWhiteSpace(array[3]) || string.IsNullOrWhiteSpace(array[4]) || array[0].Length != 5 || array[1].Length != 5 || array[2].Length != 5 || array[3].Length != 5 || array[4].Length != 5)
			{
				return null;
			}
			ActiveCodeDecodeInfo activeCodeDecodeInfo = new ActiveCodeDecodeInfo();
			activeCodeDecodeInfo.btPartialId = new byte[2];
            // The fourth and fifth characters from the end supply the masks for the two partial-id
            // bytes, and the third from the end must equal group one's lead. The string needs at
            // least five characters, or ElementAt throws.
            int num2 = listLicenseChar.IndexOf(machineCodeString.ElementAt(machineCodeString.Count<char>() - 3));
            byte arg = listLicenseByte[num2];
            char arg2 = listLicenseChar[num2];
            int num3 = listLicenseChar.IndexOf(machineCodeString.ElementAt(machineCodeString.Count<char>() - 4));
			byte b = listLicenseByte[num3];
			_ = listLicenseChar[num3];
			int num4 = listLicenseChar.IndexOf(machineCodeString.ElementAt(machineCodeString.Count<char>() - 5));
			byte b2 = listLicenseByte[num4];
			_ = listLicenseChar[num4];
			string text = array[0].Substring(1);
			char c = array[0][0];
			int index = listLicenseChar.IndexOf(c);
			_ = listLicenseByte[index];
			if (c != arg2)
			{
				return null;
			}
			byte[] bytes = BitConverter.GetBytes(DecodeToLong(text));
			bytes[0] = (byte)(bytes[0] ^ b);
			bytes[1] = (byte)(bytes[1] ^ b2);
			activeCodeDecodeInfo.btPartialId[0] = bytes[0];
			activeCodeDecodeInfo.btPartialId[1] = bytes[1];
			activeCodeDecodeInfo.uPartialId = (uint)(bytes[0] | (bytes[1] << 8));
			char c2 = array[1][0];
			int index2 = listLicenseChar.IndexOf(c2);
			_ = listLicenseByte[index2];
			// Group two's lead must match the second-to-last machine character. Its payload is
			// unmasked with the partial-id bytes recovered from group one, so group one must be
			// decoded first.
			if (c2 != machineCodeString.ElementAt(machineCodeString.Count<char>() - 2))
			{
				return null;
			}
			string text2 = array[1].Substring(1);
			byte[] bytes2 = (byte[])(BitConverter.GetBytes(DecodeToLong(text2))).Clone();
			bytes2[0] = (byte)(bytes2[0] ^ activeCodeDecodeInfo.btPartialId[0]);
			bytes2[1] = (byte)(bytes2[1] ^ activeCodeDecodeInfo.btPartialId[1]);
			ulong num5 = BitConverter.ToUInt64(bytes2, 0);
			activeCodeDecodeInfo.Channels = (int)num5;
			string text3 = array[2].Substring(1);
			char c3 = array[2][0];
			int index3 = listLicenseChar.IndexOf(c3);
			_ = listLicenseByte[index3];
			byte[] bytes3 = (byte[])BitConverter.GetBytes(DecodeToLong(text3)).Clone();
			bytes3[0] = (byte)(bytes3[0] ^ activeCodeDecodeInfo.btPartialId[0]);
			bytes3[1] = (byte)(bytes3[1] ^ activeCodeDecodeInfo.btPartialId[1]);
			// The index of group three's lead character is the license type, and its two unmasked
			// bytes are the expiry count and the expiry type.
			activeCodeDecodeInfo.ExpireDays = bytes3[0];
			activeCodeDecodeInfo.ExpireTypeId = bytes3[1];
			activeCodeDecodeInfo.LicenseTypeId = (byte)index3;
			char c4 = array[3][0];
			// Group four's lead must equal the last machine character, and its table byte is the
			// mask for the timestamp.
			if (c4 != machineCodeString.ElementAt(machineCodeString.Count<char>() - 1))
			{
				return null;
			}
			string text4 = array[3].Substring(1);
			string text5 = array[4];
			// Four plus five characters give nine base-36 digits. Only the low five bytes are
			// unmasked, and the result is a count of seconds, multiplied by 10,000,000 to get the
			// 100-nanosecond ticks FromFileTimeUtc expects.
			string num6 = text4 + text5;
			byte[] bytes4 = BitConverter.GetBytes(DecodeToLong(num6));
			int index4 = listLicenseChar.IndexOf(c4);
			byte arg3 = listLicenseByte[index4];
			for (int i = 0; i < 5; i++)
			{
				bytes4[i] = (byte)(bytes4[i] ^ arg3);
			}
			DateTime arg4 = DateTime.FromFileTimeUtc((long)(BitConverter.ToUInt64(bytes4, 0) * 10000000));
			activeCodeDecodeInfo.ActiveDate = arg4;
			// Expiry defaults to the activation date. Types 1 and 4 add ExpireDays days, 2 and 5
			// add that many months, 3 and 6 add that many years, and 9 adds 100 years. For
			// example, type 5 with 6 gives six months after activation.
			activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate;
			if (activeCodeDecodeInfo.ExpireTypeId == 1 || activeCodeDecodeInfo.ExpireTypeId == 4)
			{
				activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddDays(activeCodeDecodeInfo.ExpireDays);
			}
			else if (activeCodeDecodeInfo.ExpireTypeId == 2 || activeCodeDecodeInfo.ExpireTypeId == 5)
			{
				activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddMonths(activeCodeDecodeInfo.ExpireDays);
			}
			else if (activeCodeDecodeInfo.ExpireTypeId == 3 || activeCodeDecodeInfo.ExpireTypeId == 6)
			{
				activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddYears(activeCodeDecodeInfo.ExpireDays);
			}
			else if (activeCodeDecodeInfo.ExpireTypeId == 9)
			{
				activeCodeDecodeInfo.ExpireDate = activeCodeDecodeInfo.ActiveDate.AddYears(100);
			}
			return activeCodeDecodeInfo;
		}

		// Token: 0x060002A8 RID: 680 RVA: 0x00029BE8 File Offset: 0x00027DE8
		private string LongToRestNum(ulong source)
		{
			// Emits the least significant base-36 digit, then recurses on the quotient and
			// prepends its digits, so the output is most significant first with no leading zeros.
			// For example, 0 gives '0' and 100 gives '2S' (2*36 + 28).
			string text = "";
			ulong value = source % this.numberform;
			ulong num = source / this.numberform;
			text += listLicenseChar.ElementAt((int)value).ToString();
			if (num > 0UL)
			{
				text = this.LongToRestNum(num) + text;
			}
			return text;
		}

		// Token: 0x060002A9 RID: 681 RVA: 0x00029C44 File Offset: 0x00027E44
		private ulong DecodeToLong(string encStr)
		{
			// Sums each character's first table index times 36 raised to its position from the
			// right, computed as a double and truncated to ulong; '2S' gives 2*36 + 28 = 100. An
			// empty string gives 0, and any character outside the table throws
			// LicenseScriptException.
			ulong num = 0UL;
			double num2 = this.numberform;
			char[] array = encStr.ToCharArray();
			for (int i = 0; i < encStr.Length; i++)
			{
				char c = encStr[i];
				num2 = this.numberform;
				num2 = Math.Pow((double)this.numberform, (double)(encStr.Length - 1 - i));
				if (!listLicenseChar.Contains(encStr[i]))
				{
					throw new LicenseScriptException(LicenseErrorHelper.GetInstance().Message(683));
				}
				double num3 = (double)listLicenseChar.IndexOf(encStr[i]) * num2;
				num += (ulong)num3;
			}
			return num;
		}

		// Token: 0x02000101 RID: 257
		private class LicenseKeyBlock5Info
		{
			// Token: 0x04000555 RID: 1365
			public char code;
			// Token: 0x04000551 RID: 1361
			public DateTime CreateDate;
		}

		// Token: 0x02000102 RID: 258
		private class LicenseKeyBlock3Info
		{
			// Token: 0x04000556 RID: 1366
			public char code;
			// Token: 0x04000552 RID: 1362
			public ulong uValue;
			// Token: 0x04000553 RID: 1363
			public byte[] btValue;
		}

		// Token: 0x02000103 RID: 259
		private class LicenseKeyBlock4Info
		{
			// Token: 0x04000557 RID: 1367
			public char code;
			// Token: 0x04000554 RID: 1364
			public ulong uValue;
			// Token: 0x04000555 RID: 1365
			public byte[] btValue;
		}
	}
}

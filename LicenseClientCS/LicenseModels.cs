using System.Collections.Generic;

namespace LicenseWebAPI.Controllers.Models
{
    /// <summary>
    /// A name and its value, such as a network interface's address and MAC.
    /// </summary>
    public class NameParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// What a request code decodes to (LicenseHelper.DecodeRequestCode).
    /// </summary>
    public class RequestCodeModel
    {
        public string ProductCode { get; set; }
        public uint uPartialId { get; set; }
        public byte[] btPartialId { get; set; }
        public int TargetOS { get; set; }
        public int TargetOSVer { get; set; }
        public string TargetSerialNo { get; set; }
        public string MachineCode { get; set; }
        public byte[] ByteMachineCode { get; set; }
    }

    /// <summary>
    /// A request code with the machine it was made on (LicenseHelper.EncodeRequestCode).
    /// </summary>
    public class RequestInfo
    {
        public List<NameParameter> DeviceAbout { get; set; }
        public string TargetMachineId { get; set; }
        public string TargetName { get; set; }
        public string TargetUsername { get; set; }
        public string TargetOS { get; set; }
        public string TargetProductId { get; set; }
        public string RequestCode { get; set; }
    }
}

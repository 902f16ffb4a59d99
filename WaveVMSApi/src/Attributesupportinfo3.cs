/*
 * Five string-array properties, each null until assigned, with no validation or behavior.
 */
namespace WaveVMSApi
{
    public class Attributesupportinfo3
    {
        public string[] Age { get; set; }
        public string[] Gender { get; set; }
        public string[] Glasses { get; set; }
        public string[] Hat { get; set; }
        public string[] Mask { get; set; }
    }
}

/*
 * Holds name, type and subtype strings, each null until assigned, with no logic.
 */
namespace WaveVMSApi
{
    public class Attribute13
    {
        public string name { get; set; }
        public string type { get; set; }
        public string subtype { get; set; }
    }
}

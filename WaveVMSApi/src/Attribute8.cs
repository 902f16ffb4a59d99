/*
 * Name, subtype, type and unit strings, all null until set, with no logic.
 */
namespace WaveVMSApi
{
    public class Attribute8
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
        public string unit { get; set; }
    }
}

/*
 * Attribute record like Attribute8, holding name, subtype, type and a unit string.
 */
namespace WaveVMSApi
{
    public class Attribute15
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
        public string unit { get; set; }
    }
}

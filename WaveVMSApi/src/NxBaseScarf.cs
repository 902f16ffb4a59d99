/*
 * Scarf descriptor pairing id and name with an Attribute16 array of three-string records.
 */
namespace WaveVMSApi
{
    public class NxBaseScarf
    {
        public Attribute16[] attributes { get; set; }
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Attribute16
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }
}

/*
 * Glasses descriptor with id and name strings plus an Attribute10 array of three-string attribute
 * records.
 */
namespace WaveVMSApi
{
    public class NxBaseGlasses
    {
        public Attribute10[] attributes { get; set; }
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Attribute10
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }
}

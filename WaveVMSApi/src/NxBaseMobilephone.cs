/*
 * Id, name and an Attribute14 array, where Attribute14 keeps three settable strings and no logic.
 */
namespace WaveVMSApi
{
    public class NxBaseMobilephone
    {
        public Attribute14[] attributes { get; set; }
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Attribute14
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }
}

/*
 * Flags, id, name and a Scope126 array, with every value null until assigned.
 */
namespace WaveVMSApi
{
    public class UdpVideoaStopped
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope126[] scopes { get; set; }
    }

    public class Scope126
    {
        public string engineId { get; set; }
    }
}

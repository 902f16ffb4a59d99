/*
 * Adds a flags string to the usual id, name and Scope118 scopes, and all of them start null.
 */
namespace WaveVMSApi
{
    public class UdpVideoaDwell
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope118[] scopes { get; set; }
    }

    public class Scope118
    {
        public string engineId { get; set; }
    }
}

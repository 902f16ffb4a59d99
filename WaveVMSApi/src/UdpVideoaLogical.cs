/*
 * Carries a flags string as well as id, name and a Scope123 array of engineIds.
 */
namespace WaveVMSApi
{
    public class UdpVideoaLogical
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope123[] scopes { get; set; }
    }

    public class Scope123
    {
        public string engineId { get; set; }
    }
}

/*
 * Id, name and Scope119 scopes, where every scope element carries only an engineId string.
 */
namespace WaveVMSApi
{
    public class UdpVideoaEnter
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope119[] scopes { get; set; }
    }

    public class Scope119
    {
        public string engineId { get; set; }
    }
}

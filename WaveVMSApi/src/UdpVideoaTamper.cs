/*
 * Id, name and an array of Scope128, each holding one engineId string.
 */
namespace WaveVMSApi
{
    public class UdpVideoaTamper
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope128[] scopes { get; set; }
    }

    public class Scope128
    {
        public string engineId { get; set; }
    }
}

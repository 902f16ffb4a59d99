/*
 * Exit descriptor pairing id and name with a Scope120 array of engineId holders.
 */
namespace WaveVMSApi
{
    public class UdpVideoaExit
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope120[] scopes { get; set; }
    }

    public class Scope120
    {
        public string engineId { get; set; }
    }
}

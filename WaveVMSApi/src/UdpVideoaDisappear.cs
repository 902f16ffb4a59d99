/*
 * Event descriptor with id, name and a Scope117 array, where each scope holds an engineId.
 */
namespace WaveVMSApi
{
    public class UdpVideoaDisappear
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope117[] scopes { get; set; }
    }

    public class Scope117
    {
        public string engineId { get; set; }
    }
}

/*
 * Uses Scope122 scopes while UdpVideoaLinecrossing uses Scope121, so the numbering does not follow
 * name order.
 */
namespace WaveVMSApi
{
    public class UdpVideoaLinecounter
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope122[] scopes { get; set; }
    }

    public class Scope122
    {
        public string engineId { get; set; }
    }
}

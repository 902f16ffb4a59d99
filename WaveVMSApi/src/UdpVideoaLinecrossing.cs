/*
 * Id, name and Scope121 scopes, where each scope is a single engineId string, null until set.
 */
namespace WaveVMSApi
{
    public class UdpVideoaLinecrossing
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope121[] scopes { get; set; }
    }

    public class Scope121
    {
        public string engineId { get; set; }
    }
}

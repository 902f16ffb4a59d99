/*
 * Id, name and Scope127 scopes, without the flags property that some sibling descriptors carry.
 */
namespace WaveVMSApi
{
    public class UdpVideoaTailgating
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope127[] scopes { get; set; }
    }

    public class Scope127
    {
        public string engineId { get; set; }
    }
}

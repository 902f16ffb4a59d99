/*
 * Flags, id and name strings plus Scope124 scopes, where flags stays a plain string that nothing
 * here parses.
 */
namespace WaveVMSApi
{
    public class UdpVideoaObjectinthearea
    {
        public string flags { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope124[] scopes { get; set; }
    }

    public class Scope124
    {
        public string engineId { get; set; }
    }
}

/*
 * NxBoschFace binds attributes, _base, flags, id and scopes as read from JSON, where each Scope150
 * wraps a single engineId string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;



namespace WaveVMSApi
{
    public class NxBoschFace
    {
        public Attribute24[] attributes { get; set; }
        public string _base { get; set; }
        public string flags { get; set; }
        public string id { get; set; }
        public Scope150[] scopes { get; set; }
    }

    public class Scope150
    {
        public string engineId { get; set; }
    }

}

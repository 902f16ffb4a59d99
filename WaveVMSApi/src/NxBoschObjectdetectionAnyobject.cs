/*
 * NxBoschObjectdetectionAnyobject binds attributes, _base, flags, id and Scope155 scopes. Scope156
 * and Scope157 have the same single engineId shape as Scope155, but they are distinct types, so
 * values cannot be assigned between them.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxBoschObjectdetectionAnyobject
    {
        public Attribute29[] attributes { get; set; }
        public string _base { get; set; }
        public string flags { get; set; }
        public string id { get; set; }
        public Scope155[] scopes { get; set; }
    }

    public class Scope155
    {
        public string engineId { get; set; }
    }

    public class Scope156
    {
        public string engineId { get; set; }
    }
    public class Scope157
    {
        public string engineId { get; set; }
    }
}

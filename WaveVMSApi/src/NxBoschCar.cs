/*
 * NxBoschCar binds an Attribute23 array, _base, flags, id and an array of Scope149, each wrapping
 * a single engineId.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;



namespace WaveVMSApi
{
    public class NxBoschCar
    {
        /// <summary>
        /// Left null, not empty, when the input omits the attributes key.
        /// </summary>
        public Attribute23[] attributes { get; set; }
        public string _base { get; set; }
        public string flags { get; set; }
        public string id { get; set; }
        public Scope149[] scopes { get; set; }
    }
    public class Attribute23
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

    public class Scope149
    {
        public string engineId { get; set; }
    }
}

/*
 * NxBoschBike binds attributes, flags, id, a _base string and Scope148 scopes, each scope holding
 * one engineId.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;



namespace WaveVMSApi
{
    public class NxBoschBike
    {
        public Attribute22[] attributes { get; set; }

        /// <summary>
        /// No rename attribute exists, so the JSON key must read _base to bind.
        /// </summary>
        public string _base { get; set; }
        public string flags { get; set; }
        public string id { get; set; }
        public Scope148[] scopes { get; set; }

    }
    public class Attribute22
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

    public class Scope148
    {
        public string engineId { get; set; }
    }
}

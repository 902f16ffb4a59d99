/*
 * NxBoschHuman binds attributes, _base, flags and id, plus a scopes array of Scope154 items that
 * each carry one engineId.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxBoschHuman
    {
        public Attribute28[] attributes { get; set; }
        public string _base { get; set; }
        public string flags { get; set; }
        public string id { get; set; }
        public Scope154[] scopes { get; set; }
    }
    public class Scope154
    {
        public string engineId { get; set; }
    }
}

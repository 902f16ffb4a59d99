/*
 * NxStubPedestrian binds id and name with a scopes array of Scope184 items that carry one engineId
 * each.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxStubPedestrian
    {
        public string id { get; set; }
        public string name { get; set; }
        public Scope184[] scopes { get; set; }      
    }

    public class Scope184
    {
        public string engineId { get; set; }
    }
}

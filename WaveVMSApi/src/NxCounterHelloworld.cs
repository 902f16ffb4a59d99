/*
 * NxCounterHelloworld binds id and name, plus a scopes array whose Scope161 items each carry one
 * engineId string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxCounterHelloworld
    {

        public string id { get; set; }
        public string name { get; set; }
        public Scope161[] scopes { get; set; }
        
    }

    public class Scope161
    {
        public string engineId { get; set; }
    }
}

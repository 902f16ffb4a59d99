/*
 * NxHikvisionShip binds _base, flags, id and a scopes array whose Scope173 entries each carry a
 * single engineId string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxHikvisionShip
    {

        public string _base { get; set; }
        public string flags { get; set; }
        public string id { get; set; }
        public Scope173[] scopes { get; set; }
        
    }

    public class Scope173
    {
        public string engineId { get; set; }
    }
}

/*
 * NxBoschTruck binds an Attribute32 array giving each attribute's name, type and subtype, along
 * with _base, flags, id and Scope158 scopes.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxBoschTruck
    {
        public Attribute32[] attributes { get; set; }

        public string _base { get; set; }
        public string flags { get; set; }
        public string id { get; set; }
        /// <summary>
        /// Each Scope158 holds one engineId; the array stays null if the key is missing.
        /// </summary>
        public Scope158[] scopes { get; set; }
    }
    public class Attribute32
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }
    
    public class Scope158
    {
        public string engineId { get; set; }
    }
}

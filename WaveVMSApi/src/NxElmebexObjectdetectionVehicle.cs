/*
 * NxElmebexObjectdetectionVehicle binds _base, flags, id, name and scopes, with each Scope165
 * carrying a single engineId.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxElmebexObjectdetectionVehicle
    {

        public string _base { get; set; }
        public string flags { get; set; }
        /// <summary>
        /// Being a bool, it cannot record that the key was absent; that case reads as false.
        /// </summary>
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope165[] scopes { get; set; }
        
    }

    public class Scope165
    {
        public string engineId { get; set; }
    }
}

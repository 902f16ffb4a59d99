/*
 * NxElmebexObjectdetectionFace binds _base, flags, id, name and Scope162 scopes, each holding one
 * engineId.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxElmebexObjectdetectionFace
    {

        public string _base { get; set; }
        public string flags { get; set; }
        /// <summary>
        /// A plain bool, so a missing key binds as false.
        /// </summary>
        public bool hasEverBeenSupported { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public Scope162[] scopes { get; set; }
        
    }

    public class Scope162
    {
        public string engineId { get; set; }
    }
}

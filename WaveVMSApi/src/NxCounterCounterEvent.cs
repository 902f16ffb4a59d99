/*
 * NxBoschAttrGeo binds id, name, scopes and an array of Attribute34 entries, each giving a name, a
 * type and an integer range.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class NxBoschAttrGeo
    {
        public Attribute34[] attributes { get; set; }

        public string id { get; set; }
        public string name { get; set; }
        public Scope160[] scopes { get; set; }
        
    }
    public class Attribute34
    {
        /// <summary>
        /// Plain ints, so an absent bound reads as 0.
        /// </summary>
        public int maxValue { get; set; }
        public int minValue { get; set; }
        public string name { get; set; }

        public string type { get; set; }
    }
    
    public class Scope160
    {
        public string engineId { get; set; }
    }
}

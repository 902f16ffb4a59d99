/*
 * Attribute36 holds an attribute's name and type strings, and Scope169 holds a single engineId
 * string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class Attribute36
    {
        public string name { get; set; }
        public string type { get; set; }
    }


    public class Scope169
    {
        public string engineId { get; set; }
    }

}

/*
 * Two data classes: Attribute35 holds an attribute's name and type, and Scope167 holds a lone
 * engineId string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class Attribute35
    {
        public string name { get; set; }
        public string type { get; set; }
    }


    public class Scope167
    {
        public string engineId { get; set; }
    }

}

/*
 * Enginedescriptor binds a key string paired with a Value object, which in turn carries id, name,
 * pluginId and a capabilities string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class Enginedescriptor
    {
        public string key { get; set; }
        public Value value { get; set; }
    }

    public class Value
    {
        public string capabilities { get; set; }
        public string id { get; set; }
        public string name { get; set; }
        public string pluginId { get; set; }
    }


}

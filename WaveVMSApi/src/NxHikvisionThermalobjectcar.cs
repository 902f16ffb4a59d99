/*
 * Attribute37 pairs an attribute name with its type, while Scope170 wraps one engineId string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class Attribute37
    {
        public string name { get; set; }
        public string type { get; set; }
    }


    public class Scope170
    {
        public string engineId { get; set; }
    }

}

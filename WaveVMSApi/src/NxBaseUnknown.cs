/*
 * Binds a flat JSON object holding three strings: icon, id and name.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;



namespace WaveVMSApi
{
    public class NxBaseUnknown
    {
        public string icon { get; set; }

        public string id { get; set; }
        public string name { get; set; }
    }
}

/*
 * NxBaseUmbrella binds id, name and an attributes array whose Attribute20 items each give a name,
 * a type and a subtype.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;


namespace WaveVMSApi
{
    public class NxBaseUmbrella
    {
        public Attribute20[] attributes { get; set; }

        public string id { get; set; }
        public string name { get; set; }
        
    }
    public class Attribute20
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

}

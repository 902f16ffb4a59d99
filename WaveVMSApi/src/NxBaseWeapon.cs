/*
 * Flat data class binding only an id string and a name string.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;



namespace WaveVMSApi
{
    public class NxBaseWeapon
    {
        public string id { get; set; }
        public string name { get; set; }
    }

}

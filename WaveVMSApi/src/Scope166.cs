/*
 * Scope166 carries just one engineId string as data.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class Scope166
    {
        public string engineId { get; set; }
    }

}

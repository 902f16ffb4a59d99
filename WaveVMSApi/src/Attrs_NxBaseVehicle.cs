/*
 * Three independent data classes for JSON binding: Attributesupportinfo6 holds seven string-array
 * lists, Attribute19 holds an attribute's name, type and subtype, and Scope146 holds a lone
 * engineId.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    public class Attributesupportinfo6
    {
        /// <summary>
        /// Each array is null, not empty, when its key is absent.
        /// </summary>
        public string[] Brand { get; set; }
        public string[] Color { get; set; }
        public string[] LicensePlateCountry { get; set; }
        public string[] LicensePlateNumber { get; set; }
        public string[] LicensePlateStateProvince { get; set; }
        public string[] Model { get; set; }
        public string[] Type { get; set; }
    }
    public class Attribute19
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }
    
    public class Scope146
    {
        public string engineId { get; set; }
    }
}

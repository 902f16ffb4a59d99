/*
 * Three unrelated data classes for JSON binding: one holds six string-array lists, one describes
 * an attribute with a unit and a minimum, and one holds a lone engineId.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;





namespace WaveVMSApi
{
    public class Attributesupportinfo7
    {
        public string[] Brand { get; set; }
        public string[] Color { get; set; }
        public string[] LicensePlateCountry { get; set; }
        public string[] LicensePlateNumber { get; set; }
        public string[] LicensePlateStateProvince { get; set; }
        public string[] Model { get; set; }
    }
    public class Attribute21
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
        public string unit { get; set; }
        /// <summary>
        /// A non-nullable int, so an absent key reads back as 0 and cannot be told apart from a
        /// real zero.
        /// </summary>
        public int minValue { get; set; }
    }


    public class Scope147
    {
        public string engineId { get; set; }
    }

}

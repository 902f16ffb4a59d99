/*
 * Three string-array properties, Country, Number and StateProvince, each initially null.
 */
namespace WaveVMSApi
{
    public class Attributesupportinfo4
    {
        public string[] Country { get; set; }
        public string[] Number { get; set; }
        public string[] StateProvince { get; set; }
    }
}

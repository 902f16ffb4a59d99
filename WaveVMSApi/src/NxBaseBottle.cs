/*
 * Descriptor with only id and name strings and no attributes array.
 */
namespace WaveVMSApi
{
    public class NxBaseBottle
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}

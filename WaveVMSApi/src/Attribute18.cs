/*
 * Three-string attribute record, shaped like Attribute but a separate, non-assignable type.
 */
namespace WaveVMSApi
{
    public class Attribute18
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }
}

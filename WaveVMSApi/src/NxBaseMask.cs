/*
 * Holds just id and name strings, both null until assigned.
 */
namespace WaveVMSApi
{
    public class NxBaseMask
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}

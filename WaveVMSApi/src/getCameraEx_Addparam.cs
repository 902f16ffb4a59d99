/*
 * Holds one name and value pair, both stored as strings.
 */
namespace WaveVMSApi
{
    public class getCameraEx_Addparam
    {
        public string name { get; set; }
        public string value { get; set; }
        public getCameraEx_Addparam() { }
    }
}

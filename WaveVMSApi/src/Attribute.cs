/*
 * Plain data holder with settable name, subtype and type strings and no behavior.
 */
using System;

namespace WaveVMSApi
{
    public class Attribute
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }
}

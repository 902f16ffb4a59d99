/*
 * Declares three plain data types: a table of string arrays keyed by names such as Brand and
 * Model, a three-string attribute record, and a scope holding one engineId.
 */
using System;

namespace WaveVMSApi
{
    public class Attributesupportinfo2
    {
        /// <summary>
        /// Each array is null until assigned, and an empty array is a different state from null.
        /// </summary>
        public string[] Brand { get; set; }
        public string[] Color { get; set; }
        public string[] LicensePlateCountry { get; set; }
        public string[] LicensePlateNumber { get; set; }
        public string[] LicensePlateStateProvince { get; set; }
        public string[] Model { get; set; }
        public string[] Type { get; set; }
    }

    public class Attribute5
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

    public class Scope142
    {
        public string engineId { get; set; }
    }
}

/*
 * Declares a box descriptor with id, name and an Attribute3 array, plus an Attribute4 record, the
 * string-array table Attributesupportinfo1 and the Scope141 engineId holder, all plain data
 * without logic.
 */
using System;

namespace WaveVMSApi
{
    public class NxBaseBox
    {
        /// <summary>
        /// Null until assigned, so iterating it without a null check throws NullReferenceException.
        /// </summary>
        public Attribute3[] attributes { get; set; }
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Attribute3
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Same seven array properties as Attributesupportinfo, but a separate type.
    /// </summary>
    public class Attributesupportinfo1
    {
        public string[] Brand { get; set; }
        public string[] Color { get; set; }
        public string[] LicensePlateCountry { get; set; }
        public string[] LicensePlateNumber { get; set; }
        public string[] LicensePlateStateProvince { get; set; }
        public string[] Model { get; set; }
        public string[] Type { get; set; }
    }

    public class Attribute4
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

    public class Scope141
    {
        public string engineId { get; set; }
    }
}

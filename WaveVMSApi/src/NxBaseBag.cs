/*
 * Declares a bag descriptor with an id, a name and an Attribute1 array, plus four more plain
 * types: two three-string attribute records, a string-array table and an engineId scope.
 */
using System;

namespace WaveVMSApi
{
    public class NxBaseBag
    {
        /// <summary>
        /// Typed Attribute1, not Attribute2, and although the two share properties they are not
        /// assignable to each other.
        /// </summary>
        public Attribute1[] attributes { get; set; }
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Attribute1
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

    public class Attributesupportinfo
    {
        public string[] Brand { get; set; }
        public string[] Color { get; set; }
        public string[] LicensePlateCountry { get; set; }
        public string[] LicensePlateNumber { get; set; }
        public string[] LicensePlateStateProvince { get; set; }
        public string[] Model { get; set; }
        public string[] Type { get; set; }
    }

    public class Attribute2
    {
        public string name { get; set; }
        public string subtype { get; set; }
        public string type { get; set; }
    }

    public class Scope140
    {
        public string engineId { get; set; }
    }
}

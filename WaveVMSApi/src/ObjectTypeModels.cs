namespace WaveVMSApi
{
    // Object types of Objecttypedescriptors, in NxBaseBottle's shape, and the attribute types
    // of NxBoschFace, NxBoschHuman and NxBoschObjectdetectionAnyobject. Nothing reads them.

    public class NxBaseAirtransport { public string id { get; set; } public string name { get; set; } }
    public class NxBaseAnimal { public string id { get; set; } public string name { get; set; } }
    public class NxBaseBike { public string id { get; set; } public string name { get; set; } }
    public class NxBaseBird { public string id { get; set; } public string name { get; set; } }
    public class NxBaseBus { public string id { get; set; } public string name { get; set; } }
    public class NxBaseCar { public string id { get; set; } public string name { get; set; } }
    public class NxBaseCat { public string id { get; set; } public string name { get; set; } }
    public class NxBaseDog { public string id { get; set; } public string name { get; set; } }
    public class NxBaseFace { public string id { get; set; } public string name { get; set; } }
    public class NxBaseFish { public string id { get; set; } public string name { get; set; } }
    public class NxBaseLicenseplate { public string id { get; set; } public string name { get; set; } }
    public class NxBasePerson { public string id { get; set; } public string name { get; set; } }
    public class NxBaseSnake { public string id { get; set; } public string name { get; set; } }
    public class NxBaseSpecial { public string id { get; set; } public string name { get; set; } }
    public class NxBaseTrain { public string id { get; set; } public string name { get; set; } }
    public class NxBaseTram { public string id { get; set; } public string name { get; set; } }
    public class NxBaseTruck { public string id { get; set; } public string name { get; set; } }
    public class NxBaseVehicle { public string id { get; set; } public string name { get; set; } }
    public class NxBaseWatertransport { public string id { get; set; } public string name { get; set; } }
    public class NxBoschFire { public string id { get; set; } public string name { get; set; } }
    public class NxBoschGroup { public string id { get; set; } public string name { get; set; } }
    public class NxBoschHead { public string id { get; set; } public string name { get; set; } }
    public class NxBoschSmallobject { public string id { get; set; } public string name { get; set; } }
    public class NxBoschSmoke { public string id { get; set; } public string name { get; set; } }
    public class NxElmebexObjectdetectionFensafenroadaiVehicle { public string id { get; set; } public string name { get; set; } }
    public class NxHikvisionThermalobject { public string id { get; set; } public string name { get; set; } }
    public class NxHikvisionThermalobjectmaxpoint { public string id { get; set; } public string name { get; set; } }
    public class NxHikvisionThermalobjectminpoint { public string id { get; set; } public string name { get; set; } }

    public class Attribute24 { public string name { get; set; } public string subtype { get; set; } public string type { get; set; } }
    public class Attribute28 { public string name { get; set; } public string subtype { get; set; } public string type { get; set; } }
    public class Attribute29 { public string name { get; set; } public string subtype { get; set; } public string type { get; set; } }
}

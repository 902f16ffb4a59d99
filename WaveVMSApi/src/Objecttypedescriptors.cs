/*
 * Collects one property per object type descriptor, eighty-six in all, into a single plain
 * container with no logic. Each property has its own class. NxBaseBag, NxBaseBox, NxBaseCart and
 * the like pair id and name with an attribute array of a per-type element class, while
 * NxBaseBottle, NxBaseHelmet and NxBaseMask carry only id and name. Any property may be null, so
 * readers must check each one before use.
 */
namespace WaveVMSApi
{
    /// <summary>
    /// An instance may be sparsely filled, and unset properties remain null rather than becoming
    /// empty objects.
    /// </summary>
    public class Objecttypedescriptors
    {
        public NxBaseAirtransport nxbaseAirTransport { get; set; }
        public NxBaseAnimal nxbaseAnimal { get; set; }
        public NxBaseBag nxbaseBag { get; set; }
        public NxBaseBike nxbaseBike { get; set; }
        public NxBaseBird nxbaseBird { get; set; }
        /// <summary>
        /// NxBaseBottle, and further down NxBaseHelmet and NxBaseMask, have no attributes property,
        /// so code walking attribute arrays across descriptors must not assume one exists.
        /// </summary>
        public NxBaseBottle nxbaseBottle { get; set; }
        /// <summary>
        /// NxBaseBox uses Attribute3 elements, so its attributes cannot be mixed with the
        /// Attribute1 array of NxBaseBag without copying.
        /// </summary>
        public NxBaseBox nxbaseBox { get; set; }
        public NxBaseBus nxbaseBus { get; set; }
        public NxBaseCar nxbaseCar { get; set; }
        public NxBaseCart nxbaseCart { get; set; }
        public NxBaseCat nxbaseCat { get; set; }
        public NxBaseCigarette nxbaseCigarette { get; set; }
        public NxBaseDog nxbaseDog { get; set; }
        public NxBaseFace nxbaseFace { get; set; }
        public NxBaseFacialhair nxbaseFacialHair { get; set; }
        public NxBaseFish nxbaseFish { get; set; }
        public NxBaseGlasses nxbaseGlasses { get; set; }
        public NxBaseGloves nxbaseGloves { get; set; }
        public NxBaseHat nxbaseHat { get; set; }
        public NxBaseHelmet nxbaseHelmet { get; set; }
        public NxBaseLicenseplate nxbaseLicensePlate { get; set; }
        public NxBaseMask nxbaseMask { get; set; }
        public NxBaseMobilephone nxbaseMobilePhone { get; set; }
        public NxBasePerson nxbasePerson { get; set; }
        public NxBaseScarf nxbaseScarf { get; set; }
        public NxBaseShoes nxbaseShoes { get; set; }
        public NxBaseSnake nxbaseSnake { get; set; }
        public NxBaseSpecial nxbaseSpecial { get; set; }
        public NxBaseTrain nxbaseTrain { get; set; }
        public NxBaseTram nxbaseTram { get; set; }
        public NxBaseTruck nxbaseTruck { get; set; }
        public NxBaseUmbrella nxbaseUmbrella { get; set; }
        public NxBaseUnknown nxbaseUnknown { get; set; }
        public NxBaseVehicle nxbaseVehicle { get; set; }
        public NxBaseWatertransport nxbaseWaterTransport { get; set; }
        public NxBaseWeapon nxbaseWeapon { get; set; }
        public NxBoschBike nxboschBike { get; set; }
        public NxBoschCar nxboschCar { get; set; }
        public NxBoschFace nxboschFace { get; set; }
        public NxBoschFire nxboschFire { get; set; }
        public NxBoschGroup nxboschGroup { get; set; }
        public NxBoschHead nxboschHead { get; set; }
        public NxBoschHuman nxboschHuman { get; set; }
        public NxBoschObjectdetectionAnyobject nxboschObjectDetectionAnyObject { get; set; }
        public NxBoschSmallobject nxboschSmallObject { get; set; }
        public NxBoschSmoke nxboschSmoke { get; set; }
        public NxBoschTruck nxboschTruck { get; set; }
        public NxBoschVehicle nxboschVehicle { get; set; }
        public NxBoschAttrGeo nxboschattrGeo { get; set; }
        public NxCounterHelloworld nxcounterhelloWorld { get; set; }
        public NxElmebexObjectdetectionFace nxhanwhaObjectDetectionFace { get; set; }
        public NxElmebexObjectdetectionLicenseplate nxhanwhaObjectDetectionLicensePlate { get; set; }
        public NxElmebexObjectdetectionPerson nxhanwhaObjectDetectionPerson { get; set; }
        public NxElmebexObjectdetectionVehicle nxhanwhaObjectDetectionVehicle { get; set; }
        public NxElmebexObjectdetectionFensafenroadaiVehicle nxhanwhaObjectDetectionFensafenRoadAIVehicle { get; set; }
        public NxHikvisionThermalobject nxhikvisionThermalObject { get; set; }
        public NxHikvisionThermalobjectalarm nxhikvisionThermalObjectAlarm { get; set; }
        public NxHikvisionThermalobjectmaxpoint nxhikvisionThermalObjectMaxPoint { get; set; }
        public NxHikvisionThermalobjectminpoint nxhikvisionThermalObjectMinPoint { get; set; }
        public NxHikvisionThermalobjectprealarm nxhikvisionThermalObjectPreAlarm { get; set; }
        public NxHikvisionHuman nxhikvisionhuman { get; set; }
        public NxHikvisionShip nxhikvisionship { get; set; }
        public NxHikvisionUndefined nxhikvisionundefined { get; set; }
        /// <summary>
        /// The type name ends in 1 while the property name does not, so search by the type name
        /// when tracing this member.
        /// </summary>
        public NxHikvisionVehicle1 nxhikvisionvehicle { get; set; }
        public NxSampleHelloworld nxsamplehelloWorld { get; set; }
        public NxStubBicycle nxstubbicycle { get; set; }
        public NxStubBlinkingobject nxstubblinkingObject { get; set; }
        public NxStubCar nxstubcar { get; set; }
        public NxStubCounter nxstubcounter { get; set; }
        public NxStubFixedobject nxstubfixedObject { get; set; }
        public NxStubHumanface nxstubhumanFace { get; set; }
        public NxStubMotionvisualization nxstubmotionVisualization { get; set; }
        public NxStubPedestrian nxstubpedestrian { get; set; }
        public NxStubStone nxstubstone { get; set; }
        public NxStubTruck nxstubtruck { get; set; }
        public NxTextdataHelloworld nxtextdatahelloWorld { get; set; }
        public NxTextdataTextdata nxtextdatatextData { get; set; }
        /// <summary>
        /// From here the properties use a udpvideoa prefix, and like the rest each one is
        /// independently nullable.
        /// </summary>
        public UdpVideoaBus_Truck udpvideoabus_truck { get; set; }
        public UdpVideoaClutter udpvideoaclutter { get; set; }
        public UdpVideoaCounter udpvideoacounter { get; set; }
        public UdpVideoaGroupofpeople udpvideoagroupofpeople { get; set; }
        public UdpVideoaObj udpvideoaobj { get; set; }
        public UdpVideoaPerson udpvideoaperson { get; set; }
        public UdpVideoaUnclassified udpvideoaunclassified { get; set; }
        public UdpVideoaUnknownobj udpvideoaunknownobj { get; set; }
        /// <summary>
        /// This is the last member: a new descriptor needs both a property here and its own class,
        /// since the container has no dictionary or generic slot.
        /// </summary>
        public UdpVideoaVehicle udpvideoavehicle { get; set; }
    }
}

/*
 * Data-only classes shaped for Newtonsoft.Json binding, with no methods. Plugindescriptors is the
 * root, and each of its seventeen properties holds an instance of one of the seventeen sibling
 * classes. Every sibling class has the same two string members, id and name. Values arrive either
 * through deserialization or by setting properties directly, and a property whose key is missing
 * from the input stays null.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace WaveVMSApi
{
    /// <summary>
    /// By default Newtonsoft matches JSON keys to these property names without regard to case, so
    /// the lowercase names are the keys the input must use. Keys with no matching property are
    /// skipped rather than raising an error.
    /// </summary>
    public class Plugindescriptors
    {
        public NxAxis nxaxis { get; set; }
        public NxBosch nxbosch { get; set; }
        public NxCounter nxcounter { get; set; }
        public NxDahua nxdahua { get; set; }
        public NxDw_Mtt nxdw_mtt { get; set; }
        public NxDw_Mx9 nxdw_mx9 { get; set; }
        public NxEvision nxevision { get; set; }
        public NxElmebex nxhanwha { get; set; }
        public NxHikvision nxhikvision { get; set; }
        public NxNyx nxnyx { get; set; }
        public NxProvision_Isr nxprovision_isr { get; set; }
        public NxSample nxsample { get; set; }
        public NxStub nxstub { get; set; }
        public NxTextdata nxtextdata { get; set; }
        public NxVca nxvca { get; set; }
        public NxVivotek nxvivotek { get; set; }
        public UdpVideoaEdge1 udpvideoaedge1 { get; set; }
    }

    /// <summary>
    /// Each sibling class is its own type even though the members match, so an instance of one
    /// cannot be assigned to a property typed by another. Code that handles them alike has to copy
    /// id and name across by hand.
    /// </summary>
    public class NxAxis
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxBosch
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxCounter
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxDahua
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxDw_Mtt
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxDw_Mx9
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxEvision
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxElmebex
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxHikvision
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxNyx
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxProvision_Isr
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxSample
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxStub
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxTextdata
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxVca
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class NxVivotek
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class UdpVideoaEdge1
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}

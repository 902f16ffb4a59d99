/*
 * Exercises plugin discovery end to end. Registering makes the plugin's class ID appear in the
 * host's plugin list. The created plugin then describes two object types: a server, and a camera
 * tied to that server. The licence environment's machine identity is compared with network and OS
 * data, and unregistering removes the class ID again.
 */
using System;
using System.Linq;
using LicenseClientCS;
using LicenseWebAPI.Local;
using QUARIRIA.ZallaRio;
using SymConfig;
using Xunit;

public class PluginTests
{
    [Fact]
    public void HostFindsThePluginAndReadsItsObjectTypes()
    {
        // The "B" format gives the braced GUID string, the same form the host lists and the object
        // properties report.
        string clsid = typeof(Plugin).GUID.ToString("B");
        SymmetryHost.Program.Register(true);
        Assert.Contains(clsid, SymmetryHost.Program.FindPlugins());

        IPlugin plugin = (IPlugin)SymmetryHost.Program.Create(clsid);
        Assert.Equal(2, plugin.PluginObjectCount);
        var server = new SymmetryHost.PluginProperties();
        var camera = new SymmetryHost.PluginProperties();
        plugin.PluginObjectProperties(0, server);
        plugin.PluginObjectProperties(1, camera);
        Assert.Equal("Fensafen Video Encoder / IP Camera", server.DisplayText);
        Assert.Equal(typeof(Server).GUID.ToString("B"), server.CoClassGUID);
        Assert.Equal(Symmetry.ServerWithIPAddressInHeader.ToString("B"), server.CategoryGUID);
        Assert.Equal(typeof(Camera).GUID.ToString("B"), camera.CoClassGUID);
        Assert.Equal(typeof(Server).GUID.ToString("B"), camera.ServerCoClassGUID);

        // The machine identity of the licence requests: a MAC and the OS serial without dashes.
        Assert.Equal(NetworkUtil.GetPrimaryIp4AndPhysicalAddress().First().Value, LicenseEnvironment.ByteMachineCodes.ToArray());
        // ByteDeviceIds holds ASCII bytes, so decoding them as ASCII must give back the OS serial
        // with its dashes stripped.
        Assert.Equal(HardwareInfo.GetOSSerialNumber().Replace("-", ""), System.Text.Encoding.ASCII.GetString(LicenseEnvironment.ByteDeviceIds.ToArray()));

        // Unregistering at the end both checks removal and leaves registration as the test found
        // it, provided every earlier assertion passed.
        SymmetryHost.Program.Register(false);
        Assert.DoesNotContain(clsid, SymmetryHost.Program.FindPlugins());
    }
}

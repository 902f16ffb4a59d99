#!/bin/bash
# Prepares this machine's stand-ins (see README, "Stand-ins"); run from anywhere.
set -euo pipefail
cd "$(dirname "$0")/.."

# Windows registry values that HardwareInfo reads (HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion),
# written into Mono's registry: the OS serial (ProductId), name and version of this machine.
csharp -e '
var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
if (key.GetValue("ProductId") == null) {
    var id = System.IO.File.ReadAllText("/etc/machine-id").Trim().ToUpper();
    key.SetValue("ProductId", id.Substring(0, 5) + "-" + id.Substring(5, 5) + "-" + id.Substring(10, 5) + "-" + id.Substring(15, 5));
}
key.SetValue("ProductName", "Debian GNU/Linux (Mono)");
key.SetValue("CurrentMajorVersionNumber", 10, Microsoft.Win32.RegistryValueKind.DWord);
key.SetValue("CurrentMinorVersionNumber", 0, Microsoft.Win32.RegistryValueKind.DWord);
key.SetValue("CurrentBuildNumber", "19045");
key.Close();'

# Native stand-ins: the Windows API (stubs/WinApi), copied beside the programs by their builds.
gcc -shared -fPIC -O2 -o stubs/WinApi/libwinapi.so stubs/WinApi/winapi.c -ldl

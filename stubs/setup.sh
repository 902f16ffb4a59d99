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

# Native stand-ins: the Windows API (stubs/WinApi) and the player (stubs/PlayManagerDll), copied
# beside the programs by their builds.
gcc -shared -fPIC -O2 -o stubs/WinApi/libwinapi.so stubs/WinApi/winapi.c -ldl
gcc -shared -fPIC -O2 -o stubs/PlayManagerDll/libPlayManagerDll.so stubs/PlayManagerDll/playmanager.c

# The WAVE server stand-in's certificate for localhost (stubs/certs), trusted by Mono: cert-sync of
# the system bundle with it appended (a bundle of that certificate alone would remove all others).
# One certificate serves every checkout on this machine, so that none untrusts another's.
shared="${WAVE_STANDIN_CERTS:-/var/lib/wave-standin}"
if [ ! -f "$shared/localhost.pfx" ]; then
    mkdir -p "$shared"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost -addext "subjectAltName=DNS:localhost" \
        -keyout "$shared/localhost.key" -out "$shared/localhost.crt" 2>/dev/null
    openssl pkcs12 -export -in "$shared/localhost.crt" -inkey "$shared/localhost.key" -out "$shared/localhost.pfx" -passout pass:
fi
mkdir -p stubs/certs
cp "$shared/localhost.crt" "$shared/localhost.pfx" stubs/certs/
cat /etc/ssl/certs/ca-certificates.crt stubs/certs/localhost.crt > stubs/certs/bundle.crt
cert-sync --quiet stubs/certs/bundle.crt


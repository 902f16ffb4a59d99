using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("QUARIRIA.ZallaRio")]
[assembly: InternalsVisibleTo("LicensingManagerService")]
[assembly: InternalsVisibleTo("Tests")]

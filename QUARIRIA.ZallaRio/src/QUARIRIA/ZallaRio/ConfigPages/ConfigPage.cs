/*
 * Holds three static GUID strings named for config pages. They are public mutable fields, not
 * constants.
 */
namespace QUARIRIA.ZallaRio.ConfigPages
{
    internal class ConfigPage
    {
        public static string CameraInfoPage = "{878731e3-c52b-484d-893f-a775507b8ed1}";
        public static string LicenseManagePage = "{4d4767f4-0f92-44ef-9d91-fdd0a4d556a8}";
        public static string ServerInfoPage = "{40c1edc8-a7f4-48b1-964e-84bd243cd322}";
    }
}

namespace QUARIRIA.ZallaRio
{
    /// <summary>
    /// Channel ids with and without their GUID braces, under the names the plug-in calls
    /// (StringExtension.TrimBracket strips them).
    /// </summary>
    public static class StringBrackets
    {
        public static string TrimBrackets(this string id)
        {
            return LicenseWebAPI.Local.StringExtension.TrimBracket(id);
        }

        public static string WithBrackets(this string id)
        {
            return "{" + id.TrimBrackets() + "}";
        }
    }
}

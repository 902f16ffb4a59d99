/*
 * Adds extension methods that turn JSON text into objects and objects into JSON text through
 * Newtonsoft.Json's JsonConvert.
 */
namespace LicenseClientCS {
    using Newtonsoft.Json;

    static class JsonExtension {
        public static T FromJson<T>(this string input) { return JsonConvert.DeserializeObject<T>(input); }
        public static object FromJson(this string input) { return JsonConvert.DeserializeObject(input); }
        public static string ToJson(this object val) { return JsonConvert.SerializeObject(val); }
    }
}

/*
 * Adds extension methods that turn any object into a JSON string and a JSON string back into a
 * typed object, with each call creating its own JavaScriptSerializer.
 */
namespace LicenseClientCS
{
    static class JsonExtension
    {
        public static T FromJson<T>(this string input)
        {
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Deserialize<T>(input);
        }

        public static string ToJson(this object input)
        {
            System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            return serializer.Serialize(input);
        }
    }
}

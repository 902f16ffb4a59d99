using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace LicenseClientCS.Local
{
    /// <summary>
    /// Looks up the LicenseError of an EmumLicenseError code; its description is the code's name
    /// in words ("TheRequestCodeIsNotValid" gives "The request code is not valid"), of the name
    /// declared first where several share the code.
    /// </summary>
    public class LicenseErrorHelper
    {
        private static readonly LicenseErrorHelper _Instance = new LicenseErrorHelper();

        public static LicenseErrorHelper GetInstance()
        {
            return _Instance;
        }

        public LicenseError this[EmumLicenseError error]
        {
            get { return this[(int)error]; }
        }

        public LicenseError this[int error]
        {
            get
            {
                string name = typeof(EmumLicenseError).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => Convert.ToInt32(f.GetValue(null)) == error)?.Name ?? "Error_" + error;
                string words = Regex.Replace(name, "(?<=[a-z0-9])([A-Z])", " $1").Replace("_", " ");
                return new LicenseError(error, name, words.Substring(0, 1) + words.Substring(1).ToLower());
            }
        }

        public string Message(int error)
        {
            return this[error].Description;
        }
    }
}

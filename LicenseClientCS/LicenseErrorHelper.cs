using System;
using System.Text.RegularExpressions;

namespace LicenseClientCS.Local
{
    /// <summary>
    /// Looks up the LicenseError of an EmumLicenseError code; its description is the code's name
    /// in words ("TheRequestCodeIsNotValid" gives "The request code is not valid").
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
                string name = Enum.IsDefined(typeof(EmumLicenseError), error) ? ((EmumLicenseError)error).ToString() : "Error_" + error;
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

using System;
using System.IO;

namespace QUARIRIA.ZallaRio.Utility
{
    /// <summary>
    /// Reads "key=value" lines of a [section] of an INI file, as GetPrivateProfileString does;
    /// empty when the key is absent.
    /// </summary>
    public class IniFile
    {
        private readonly string m_path;

        public IniFile(string path)
        {
            m_path = path;
        }

        /// <summary>
        /// Reads the whole file on every call. Section and key match case-insensitively and the
        /// first matching key wins. Lines before any [section] header belong to the section named
        /// "". A missing key gives "".
        /// </summary>
        public string Read(string key, string section)
        {
            string current = "";
            foreach (string raw in File.ReadAllLines(m_path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                {
                    // Splits at the first '=' only, so "a=b=c" yields key "a" and value "b=c".
                    string[] pair = line.Split(new[] { '=' }, 2);
                    if (string.Equals(pair[0].Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return pair[1].Trim();
                    }
                }
            }
            return "";
        }
    }
}

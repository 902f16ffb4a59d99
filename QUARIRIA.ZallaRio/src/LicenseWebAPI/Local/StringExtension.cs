/*
 * Static string helpers that group characters in fixed-size steps counted from the right end, plus
 * brace trimming. InsertString puts a separator every step characters. The SplitStep methods cut
 * the string into step-sized pieces, optionally padding the short leftmost piece.
 */
using System.Collections.Generic;

namespace LicenseWebAPI.Local
{
    static class StringExtension
    {
        /// <summary>
        /// Starts at the first existing occurrence of value, or at the end if there is none, and
        /// inserts value step characters to the left, then searches for the leftmost copy again.
        /// Example: ("1234567", 3, ",") inserts at 4 and then at 1, giving "1,234,567". The &gt; 0
        /// test keeps a separator out of position 0. Step must be positive, or the loop never ends.
        /// </summary>
        public static string InsertString(string source, int step, string value)
        {
            int index = string.Intern(source).IndexOf(value);
            if (index < 0)
                index = source.Length;

            while (index - step > 0)
            {
                source = source.Insert(index - step, value);
                index = source.IndexOf(value);
            }
            return source;
        }

        /// <summary>
        /// Pieces come out rightmost first: ("1234567", 3) gives "567", "234", "1". An empty source
        /// gives an empty list.
        /// </summary>
        public static IEnumerable<string> SplitStep(string source, int step)
        {
            var ret = new List<string>();
            string strCopy = string.Intern(source);

            int index = strCopy.Length;
            while (index - step > 0)
            {
                strCopy = source.Substring(index - step, step);
                ret.Add(strCopy);
                index -= step;
            }
            if (index > 0)
            {
                strCopy = source.Substring(0, index);
                ret.Add(strCopy);
            }

            return ret;
        }

        /// <summary>
        /// The leftmost remainder is padded on the left to step characters, so "1" becomes "001"
        /// when the pad character is '0'.
        /// </summary>
        public static IEnumerable<string> SplitStepPadLeft(string source, int step, char value)
        {
            var ret = new List<string>();
            string strCopy = string.Intern(source);

            int index = strCopy.Length;
            while (index - step > 0)
            {
                strCopy = source.Substring(index - step, step);
                ret.Add(strCopy);
                index -= step;
            }
            if (index > 0)
            {
                strCopy = source.Substring(0, index);
                strCopy = strCopy.PadLeft(step, value);
                ret.Add(strCopy);
            }

            return ret;
        }

        /// <summary>
        /// The leftmost remainder is padded on the right instead, so "1" becomes "1__" when the pad
        /// character is '_'.
        /// </summary>
        public static IEnumerable<string> SplitStepPadRight(string source, int step, char value)
        {
            var ret = new List<string>();
            string strCopy = string.Intern(source);

            int index = strCopy.Length;
            while (index - step > 0)
            {
                strCopy = source.Substring(index - step, step);
                ret.Add(strCopy);
                index -= step;
            }
            if (index > 0)
            {
                strCopy = source.Substring(0, index);
                strCopy = strCopy.PadRight(step, value);
                ret.Add(strCopy);
            }

            return ret;
        }

        /// <summary>
        /// Removes every '{' and '}' at both ends, so "{ABC}" and "{{ABC}}" both become "ABC".
        /// </summary>
        public static string TrimBracket(this string input)
        {
            return input.Trim('{', '}');
        }
    }
}

using System.Linq;
using System.Text;
using System.Threading;

namespace ReadyNasMonitor.Logic.Utils
{
    /// <summary>
    /// Similar to VBA string functions
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Returns a string containing a specified number of characters from the left side (beginning) of a string
        /// </summary>
        /// <param name="s">string</param>
        /// <param name="length">characters number</param>
        /// <returns>substring</returns>
        public static string Left(this string s, int length)
        {
            // Whitespace-only input also gives empty, not the input: "  ".Left(1) is "".
            if (string.IsNullOrWhiteSpace(s))
            {
                return string.Empty;
            }

            // A length longer than the string returns the whole string; a negative length makes
            // Substring throw.
            if (s.Length >= length)
            {
                return s.Substring(0, length);
            }

            return s;
        }

        /// <summary>
        /// Returns a string containing a specified number of characters from the right side (ending) of a string
        /// </summary>
        /// <param name="s">string</param>
        /// <param name="length">characters number</param>
        /// <returns>substring</returns>
        public static string Right(this string s, int length)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return string.Empty;
            }

            if (s.Length >= length)
            {
                // "abcdef".Right(2) starts at 6 - 2 = 4 and gives "ef".
                return s.Substring(s.Length - length, length);
            }

            return s;
        }

        /// <summary>
        /// Returns a string containing a specified number of characters from a string
        /// </summary>
        /// <param name="s">string</param>
        /// <param name="startIndex">start position</param>
        /// <param name="length">characters number</param>
        /// <returns>substring</returns>
        public static string Mid(this string s, int startIndex, int length)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return string.Empty;
            }

            // startIndex is zero-based, so "abcdef".Mid(1, 2) is "bc".
            if (s.Length >= startIndex + length)
            {
                return s.Substring(startIndex, length);
            }

            // A range running past the end gives empty, unlike Left and Right, so "abc".Mid(1, 5)
            // is "".
            return string.Empty;
        }

        /// <summary>
        /// Returns a string containing all characters of a string from specified position
        /// </summary>
        /// <param name="s">string</param>
        /// <param name="startIndex">start position</param>
        /// <returns>substring</returns>
        public static string Mid(this string s, int startIndex)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return string.Empty;
            }

            // startIndex equal to Length gives ""; a larger value throws.
            return s.Substring(startIndex);
        }

        /// <summary>
        /// Returns a string with reversed characters
        /// </summary>
        /// <param name="s">string</param>
        /// <returns>string with characters reversed</returns>
        public static string ReverseString(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return string.Empty;
            }

            var charArray = s.ToCharArray();
            System.Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Removes control characters from a string
        /// </summary>
        /// <param name="s">string</param>
        /// <returns>string without control characters</returns>
        public static string NoControlChar(this string s)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                return string.Empty;
            }

            // Removing characters never lengthens the string, so s.Length is enough capacity.
            var ret = new StringBuilder(s.Length);
            foreach (var c in s.Where(c => !char.IsControl(c)))
            {
                ret.Append(c);
            }
            return ret.ToString();
        }

        /// <summary>
        /// Returns a string converted to ProperCase, i.e. first letter of each word is capitalized
        /// </summary>
        /// <param name="s">string</param>
        /// <returns>string converted to ProperCase</returns>
        public static string ProperCase(string s)
        {
            // The result depends on the current thread culture.
            return string.IsNullOrWhiteSpace(s) ? string.Empty : Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(s);
        }
    }
}

/*
 * Extension helpers that collapse whitespace, strip characters, split joined words and change word
 * case. Each returns a new string. Only ToCamelCase, ToUpperCaseFirst and UppercaseFirst accept
 * null; RemoveExtraSpaces, RemoveSpecialCharacters, SplitIntoASentance and TrimAndReduce throw on
 * it.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace LiftingGear_Windows.Strings
{
    /// <summary>
    /// Commonly used string functions.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces all extra white spaces(tab, new lines, multiple spaces) with single space.
        /// </summary>
        /// <param name="value">The string value to remove extra spaces</param>
        /// <returns>Returns a string after removing extra spaces</returns>
        public static string RemoveExtraSpaces(this string value)
        {
            // \s+ matches any run of whitespace, so "a\t\n  b" becomes "a b". Leading and trailing
            // runs become one space rather than disappearing.
            return Regex.Replace(value, @"\s+", " ");
        }

        /// <summary>
        /// Removes the special characters.
        /// </summary>
        /// <param name="str">The STR.</param>
        /// <returns></returns>
        public static string RemoveSpecialCharacters(this string str)
        {
            var sb = new StringBuilder();
            foreach (char c in str)
            {
                // Keeps only ASCII digits, ASCII letters, dot and underscore. For example,
                // "Crane-01 (é).jpg" gives "Crane01.jpg".
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Split into a sentance.
        /// </summary>
        /// <param name="str">The STR.</param>
        /// <returns></returns>
        public static string SplitIntoASentance(this string str)
        {
            // Adds a space only where a lowercase ASCII letter is followed by an uppercase one.
            // For example, "SafeWorkingLoad" gives "Safe Working Load", but "MBLValue" stays
            // "MBLValue".
            return Regex.Replace(str, "([a-z])([A-Z])", "$1 $2");

        }

        /// <summary>
        /// Cameles the case.
        /// </summary>
        /// <param name="the_string">The the_string.</param>
        /// <returns></returns>
        public static string ToCamelCase(this string the_string)
        {
            // If there are 0 or 1 characters, just return the string.
            if (the_string == null || the_string.Length < 2)
                return the_string;

            // Split the string into words.
            string[] words = the_string.Split(
                new char[] { },
                StringSplitOptions.RemoveEmptyEntries);

            // An empty separator array splits on whitespace. The first word is lowercased, and
            // later words are joined with no separator, each with its
            // first letter raised. For example, "Lifting gear item" gives "liftingGearItem", and
            // "Crane" gives "crane". A whitespace-only input of two or more characters leaves
            // words empty, and words[0] throws.
            string result = words[0].ToLower();

            for (int i = 1; i < words.Length; i++)
            {
                result +=
                    words[i].Substring(0, 1).ToUpper() +
                    words[i].Substring(1);
            }

            return result;
        }

        /// <summary>
        /// Uppercases the string.
        /// </summary>
        /// <param name="the_string">The the_string.</param>
        /// <returns></returns>
        public static string ToUpperCaseFirst(this string the_string)
        {
            // If there are 0 or 1 characters, just return the string.
            if (the_string == null || the_string.Length < 2)
                return the_string;
            // Split the string into words.
            string[] words = the_string.Split(
                new char[] { },
                StringSplitOptions.RemoveEmptyEntries);

            // The reverse casing of ToCamelCase: the first word is fully uppercased, and later
            // words get a lowercase first letter and are joined with no spaces. For example,
            // "lifting Gear Item" gives "LIFTING gearItem".
            string result = words[0].ToUpper() + " ";

            for (int i = 1; i < words.Length; i++)
            {
                result +=
                    words[i].Substring(0, 1).ToLower() +
                    words[i].Substring(1);
            }

            return result;
        }

        /// <summary>
        /// Trim and reduce.
        /// </summary>
        /// <param name="str">The STR.</param>
        /// <returns></returns>
        public static string TrimAndReduce(this string str)
        {
            // Collapses whitespace runs first and then trims, so "  a \n b  " gives "a b".
            return RemoveExtraSpaces(str).Trim();
        }

        /// <summary>
        /// Uppercase first char.
        /// </summary>
        /// <param name="the_string">The the_string.</param>
        /// <returns></returns>
        public static string UppercaseFirst(this string the_string)
        {
            // Returns an empty string for null or empty input and changes only the first
            // character, so "iD number" gives "ID number".
            return string.IsNullOrEmpty(the_string) ? string.Empty : char.ToUpper(the_string[0]) + the_string.Substring(1);
        }
    }
}

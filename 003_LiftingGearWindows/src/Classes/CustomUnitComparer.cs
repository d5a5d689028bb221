/*
 * Sorts unit labels into four tiers: letters and spaces only, then strings mixing letters and
 * digits, then anything else such as symbols or the empty string, then digits only. Within a tier,
 * comparison is ordinal and ignores case.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LiftingGear_Windows.Classes
{
    public class CustomUnitComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // A null on either side compares equal to anything, so nulls keep no fixed place in
            // the order.
            if (x == null || y == null)
                return 0;

            bool xIsAlpha = IsAlphabetic(x);
            bool yIsAlpha = IsAlphabetic(y);
            bool xIsNum = IsNumeric(x);
            bool yIsNum = IsNumeric(y);
            bool xIsAlphaNum = IsAlphanumeric(x);
            bool yIsAlphaNum = IsAlphanumeric(y);

            if (xIsAlpha && !yIsAlpha) return -1;
            if (!xIsAlpha && yIsAlpha) return 1;

            if (xIsAlphaNum && !yIsAlphaNum) return -1;
            if (!xIsAlphaNum && yIsAlphaNum) return 1;

            if (xIsNum && !yIsNum) return 1;
            if (!xIsNum && yIsNum) return -1;

            // Digits-only strings still compare as text, so "10" sorts before "9".
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsAlphabetic(string value)
        {
            return Regex.IsMatch(value, @"^[A-Za-z\s]+$");
        }
        private bool IsNumeric(string value)
        {
            return Regex.IsMatch(value, @"^\d+$");
        }
        private bool IsAlphanumeric(string value)
        {
            return Regex.IsMatch(value, @"^(?=.*[A-Za-z])(?=.*\d).+$");
        }
    }
}

using System;
using System.Globalization;
using System.Text;

namespace GALRALIX
{
    /// <summary>
    /// Provides static conversion methods.
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Direct conversion function.
        /// 
        /// Converts a string to 32-bit signed integer.
        /// </summary>
        /// <param name="str">Input string.</param>
        /// <returns>32-bit signed result.</returns>
        public static int atoi(string str)
        {
            double value;

            // Only the leading integer after optional blanks and a sign is used: "12abc" gives 12,
            // while "abc" and null give 0. Values outside int range make the checked cast throw,
            // so "3000000000" gives 0.
            if (double.TryParse(System.Text.RegularExpressions.Regex.Match(str ?? "", @"^\s*[-+]?[0-9]+").Value, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out value))
            {
                try
                {
                    return checked((int)value);
                }
                catch
                {
                }
            }
            return 0;
        }

        /// <summary>
        /// Direct conversion function.
        /// 
        /// Converts a string to 64-bit floating point number.
        /// </summary>
        /// <param name="str">Input string.</param>
        /// <returns>64-bit floating point number.</returns>
        public static double atof(string str)
        {
            double result;
					
            // Uses the current culture, so the decimal separator depends on the machine.
            // Unparsable input gives 0.
            double.TryParse(str, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out result);
            return result;
        }

        /// <summary>
        /// Determines whether the specified expression is an object that can be converted into a double type value.
        /// </summary>
        /// <param name="expression">The input object containing a value that may represent a number.</param>
        /// <returns>Value indicating whether the expression contains a numeric value.</returns>
        public static bool IsNumeric(object expression)
        {
            double result;
            // Null becomes an empty string and gives false.
            return double.TryParse(Convert.ToString(expression), NumberStyles.Float, NumberFormatInfo.CurrentInfo, out result);
        }

        /// <summary>
        /// Determines whether the specified expression is an object that can be converted into an integer type value.
        /// </summary>
        /// <param name="expression">The input object containing a value that may represent an integer.</param>
        /// <returns>Value indicating whether the expression contains an integer value.</returns>
        public static bool IsInteger(object expression)
        {
            return IsInteger(Convert.ToString(expression));
        }

        /// <summary>
        /// Determines whether the specified string is an object that can be converted into an integer type value.
        /// </summary>
        /// <param name="value">The input object containing a value that may represent an integer.</param>
        /// <returns>Value indicating whether the string contains an integer value.</returns>
        public static bool IsInteger(string value)
        {
            int result;
            // Allows surrounding blanks and a sign. Values outside int range give false. Uses the
            // current culture.
            return int.TryParse(value, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out result);
        }

        /// <summary>
        /// Converts the degrees angle from degrees to radians.
        /// </summary>
        /// <param name="deg">The angle in degrees</param>
        /// <returns>The angle in radians</returns>
        public static float deg2rad(float deg)
        {
            // 180 gives PI.
            return (float)(deg/180f*Math.PI);
        }

        public static bool TryParseInt(string str, out int result)
        {
            // Null input throws here. An empty or blank string skips the loop and returns true
            // with 0.
            byte[] bytes = Encoding.ASCII.GetBytes(str.Trim());
            int size = bytes.Length, sign = 1;
            result = 0;

            int Base = 10; // 10 default (16 for hexadecimal integers).
            for (int i = 0; i < size; i++)
            {
                if (i == 0)
                {
                    // A "0x" prefix needs at least one digit after it. "0x" alone fails on the
                    // 'x'.
                    if (size > 2 && bytes[0] == '0' && (bytes[1] | 0x20) == 'x')
                    { // ... If a string begins with '0x' then the incoming string is hexadecimal.
                        // The loop body continues at index 2, so the prefix is never read as
                        // digits.
                        i = 2;
                        Base = 16;
                    }
                    else if (bytes[0] == '-' || bytes[0] == '+')
                    { // ... A string in decimal format could start with a '-' sign and hexadecimal format doesn't support negative numbers.
                        sign = (bytes[0] == '-') ? -1 : 1;
                        // A sign with nothing after it fails.
                        i++; // ... Skip sign character.
                        if (i >= size)
                        {
                            result = 0;
                            return false;
                        }
                    }
                }

                // Each digit is weighted by its place from the right: "0x1F" gives 1*16 + 15 = 31,
                // and "-42" gives 40 + 2, then the sign.
                int v = bytes[i];
                if (v >= '0' && v <= '9')
                {
                    v -= '0'; // ... A digit is represented by the bytes from 0x30 to 0x39.
                }
                else
                {
                    // Setting bit 0x20 lowercases ASCII letters, so 'A' to 'F' are accepted like
                    // 'a' to 'f'.
                    v |= 0x20; // Convert to lowercase because A-Z is depicted by bytes from 0x41 to 0x5A and a-z from 0x61 to 0x7a.
                    if (Base == 16 && v >= 'a' && v <= 'f')
                    {
                        // 'a' maps to 10 and 'f' to 15.
                        v -= 'a' - 10;
                    }
                    else
                    {
                        result = 0; // Critical: always initialize the out parameter whenever process canceled.
                        return false; // An uncovered byte occurred. (Prohibited)
                    }
                }

                // ... FormateExpression: (myHex * base ^ lastIndex-of-magnitude + Hex)
                result += v * (int)Math.Pow(Base, size - i - 1);
            }

            result *= sign; // ... Sign = -1 (negative value) or 1 (Positive value).
            return true;
        }
    }
}

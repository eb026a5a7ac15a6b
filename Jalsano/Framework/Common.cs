/*
 * Turns loosely typed screen and database values into numbers, flags, text and dd/MM/yyyy dates,
 * giving 0, false or DefaultDate instead of throwing. It also deletes uploaded files, shows
 * numeric text with two decimals and makes random hex keys.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace Jalsano.Framework
{
    /// <summary>Lenient conversions of screen and database values; what cannot be read gives the type's empty value.</summary>
    public static class Common
    {
        public static readonly DateTime DefaultDate = DateTime.MinValue;

        public static int ConvertToInt(object value)
        {
            int result;
            // Null, blank or out-of-range text gives 0. NumberStyles.Any with the current culture
            // lets group separators and a currency symbol through, so " 1,234 " reads as 1234
            // where the comma groups digits.
            return value != null && int.TryParse(Convert.ToString(value).Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        public static double ConvertToDouble(object value)
        {
            double result;
            return value != null && double.TryParse(Convert.ToString(value).Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out result) ? result : 0;
        }

        public static bool ConvertToBoolean(object value)
        {
            // Convert.ToString gives an empty string for null, so null, "0", "yes" and any other
            // text give false; only "1" or "true" in any letter case gives true.
            string text = Convert.ToString(value).Trim();
            return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public static string ConvertToString(object value)
        {
            return Convert.ToString(value);
        }

        /// <summary>Reads a dd/MM/yyyy date; an empty or unreadable text gives DefaultDate.</summary>
        public static DateTime ConvertToDateTime(string value)
        {
            DateTime result;
            // Null is read as empty text, and a time part must include seconds, so text with only
            // hours and minutes gives DefaultDate.
            return DateTime.TryParseExact((value ?? "").Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy HH:mm:ss" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DefaultDate;
        }

        public static void DeleteUploadedFiles(string[] files)
        {
            // Paths that no longer exist are skipped, so deleting the same list twice does not
            // fail on the second pass.
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }
    }

    public static class ExtMetClass
    {
        /// <summary>Shows a number with two decimals; other text is returned as it is.</summary>
        public static string FormatString(this string value)
        {
            double number;
            return double.TryParse(value, out number) ? number.ToString("0.00") : value;
        }
    }

    public class SecureRandom
    {
        public string GetRandomKey()
        {
            byte[] bytes = new byte[16];
            using (var generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(bytes);
            }
            // 16 random bytes, written as hex with BitConverter's dashes removed, give a
            // 32-character key.
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}

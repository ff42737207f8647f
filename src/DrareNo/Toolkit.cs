using System;
using System.Globalization;
using System.Text;

namespace DrareNo
{
    public static class Toolkit
    {
        /// <summary>
        /// True when both arrays are null, or hold the same values in the same order.
        /// </summary>
        public static bool AreEquals(decimal[] a, decimal[] b)
        {
            if (a == null || b == null)
                return a == b;
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Upper case hexadecimal digits, two per byte, without separator: { 1, 0xAB } gives "01AB".
        /// </summary>
        public static string ToHexaString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// Reverse of ToHexaString; throws FormatException for an odd length or a non hexadecimal digit.
        /// </summary>
        public static byte[] HexaStringToBytes(string hexa)
        {
            if (hexa.Length % 2 != 0)
                throw new FormatException("Odd number of hexadecimal digits: " + hexa);
            byte[] data = new byte[hexa.Length / 2];
            for (int i = 0; i < data.Length; i++)
                data[i] = byte.Parse(hexa.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return data;
        }

        /// <summary>
        /// True for the ASCII letters A-Z and a-z.
        /// </summary>
        public static bool IsLetter(byte b)
        {
            return (b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z');
        }

        public static decimal Min(decimal a, decimal b, decimal c)
        {
            return Math.Min(a, Math.Min(b, c));
        }

        public static decimal Max(decimal a, decimal b, decimal c)
        {
            return Math.Max(a, Math.Max(b, c));
        }

        /// <summary>
        /// Compares two dotted version numbers ("1.2.10" &gt; "1.2.9"): negative, zero or positive as
        /// a is lower than, equal to or higher than b. Throws for a text that is not a version.
        /// </summary>
        public static int CompareVersions(string a, string b)
        {
            return new Version(a).CompareTo(new Version(b));
        }
    }
}

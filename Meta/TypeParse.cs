/*
 * Converts loosely typed values, such as request fields or database cells, into numbers, booleans
 * and dates, returning a default instead of throwing. Every parser first goes through Text, which
 * maps null and DBNull to null and trims the string form. Also converts between byte arrays and
 * hex strings.
 */
using System;
using System.Globalization;
using System.Text;

namespace Meta
{
    /// <summary>
    /// 类型转换, 无法转换时返回默认值 (整数默认 -1)
    /// </summary>
    public static class TypeParse
    {
        private static string Text(object value)
        {
            // Trimming lets " 12 " parse as 12. A null result here makes every parser return its
            // default.
            return value == null || value == DBNull.Value ? null : value.ToString().Trim();
        }

        public static int ToInt(object value)
        {
            // -1 is the default, so a real -1 looks the same as a failure.
            return ToInt(value, -1);
        }

        public static int ToInt(object value, int defValue)
        {
            int ret;
            string s = Text(value);
            // Invariant culture with NumberStyles.Integer allows a sign but no separators or
            // decimals, so "1,000" and "1.5" both give defValue.
            if (s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out ret))
                return ret;
            return defValue;
        }

        public static bool ToBoolean(object value, bool defValue)
        {
            string s = Text(value);
            if (s == null) return defValue;
            // A boxed bool is returned as is. Otherwise 1/true/on and 0/false/off are recognised,
            // ignoring case, and anything else, such as "yes", gives defValue.
            if (value is bool) return (bool)value;
            if (s == "1" || string.Compare(s, "true", true) == 0 || string.Compare(s, "on", true) == 0) return true;
            if (s == "0" || string.Compare(s, "false", true) == 0 || string.Compare(s, "off", true) == 0) return false;
            return defValue;
        }

        public static DateTime ToDateTime(object value)
        {
            // With no default given, an unparsable value yields the current time.
            return ToDateTime(value, DateTime.Now);
        }

        public static DateTime ToDateTime(object value, DateTime defValue)
        {
            DateTime ret;
            if (value is DateTime) return (DateTime)value;
            string s = Text(value);
            // Unlike the numeric parsers, this uses the current culture, so the same text can
            // parse differently under another server culture.
            if (s != null && DateTime.TryParse(s, out ret))
                return ret;
            return defValue;
        }

        public static float ToFloat(object value, float defValue)
        {
            float ret;
            string s = Text(value);
            // NumberStyles.Float allows a decimal point and an exponent but no thousands
            // separator, and the decimal point is always '.'.
            if (s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out ret))
                return ret;
            return defValue;
        }

        public static double ToDouble(object value, double defValue)
        {
            double ret;
            string s = Text(value);
            if (s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out ret))
                return ret;
            return defValue;
        }

        public static decimal ToDecimal(object value, decimal defValue)
        {
            decimal ret;
            string s = Text(value);
            // NumberStyles.Number allows thousands separators, so "1,234.5" gives 1234.5, but it
            // does not allow an exponent.
            if (s != null && decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out ret))
                return ret;
            return defValue;
        }

        public static bool IsNumeric(string value)
        {
            double d;
            // Null or empty is not numeric, while exponent forms like "1e3" are.
            return !string.IsNullOrEmpty(value) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        /// <summary>
        /// 字节数组转十六进制字符串
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            // X2 gives two uppercase digits per byte, so {10, 255} becomes "0AFF".
            foreach (byte b in bytes) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// 十六进制字符串转字节数组
        /// </summary>
        public static byte[] HexToBytes(string hex)
        {
            // Reads pairs of hex digits, and an odd trailing digit is ignored: "ABC" gives the
            // single byte 0xAB. A pair that is not hex throws.
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}

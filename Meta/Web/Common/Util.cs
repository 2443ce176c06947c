/*
 * Joins integers as text with a separator: {1, 2, 3} with "," gives "1,2,3", and an empty array
 * gives an empty string.
 */
namespace Meta.Web.Common
{
    public class Util
    {
        public static string Join(string separator, int[] value)
        {
            string[] vals = new string[value.Length];
            for (int index = 0; index < value.Length; index++)
            {
                vals[index] = value[index].ToString();
            }
            return string.Join(separator, vals);
        }
    }
}

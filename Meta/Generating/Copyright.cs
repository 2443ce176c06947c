/*
 * Stamps generated pages: CreateTime appends an HTML comment holding the current local time.
 */
using System;

namespace Meta.Generating
{
    class Copyright
    {

        static string Product
        {
            get
            {
                string pro = Meta.Licenses.MetaLicenseProvider.Product;
                if (pro == "")
                {
                    pro = "UECMS";
                }
                // Only the text before the first '|' is kept, so "A|B" yields "A".
                return pro.Split('|')[0];
            }
        }

        internal static void TitleCopyright(ref string text) { }
        internal static void CreateTime(ref string text)
        {
            text = text + "<!--" + DateTime.Now.ToString() + " -->";
        }
    }
}

/*
 * Stamps page HTML in place: a powered-by suffix goes before every closing title tag, matched
 * without regard to case, and an HTML comment with the current local time is appended.
 */
using System;

namespace Meta.Portal
{
	internal class Copyright
	{

		internal static void Write(ref string text)
		{
			System.Text.RegularExpressions.Regex titleReg = new System.Text.RegularExpressions.Regex("</title>",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			text = titleReg.Replace(text, " - Powered by LORMETIA</title>");
			text += "<!--" + System.DateTime.Now.ToString() + "  Powered by LORMETIA -->";
		}
	}
}

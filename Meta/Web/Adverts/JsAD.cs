/*
 * Portal tag that delivers a group's current advert through an external script instead of inline
 * markup. ToHtmlText emits a script tag pointing at /utility/script.aspx, with this type's name
 * and the group as the p value. ScriptString, the IGetScript member, turns p back into a group and
 * builds the advert HTML. It follows AD's rules for choosing and shaping the advert, but escapes
 * double quotes in stored HTML content and in the floating div so the output can sit inside a
 * double-quoted script string.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using System.IO;
using Meta.Portal.Tags;

namespace Meta.Web.Adverts
{
    public class JsAD : Tag, FendeVo.Controls.IGetScript
    {
        public JsAD() : base("") { }
        public JsAD(string expression) : base(expression) { }
        public JsAD(string att , string par) : base(att , par) { }

        /// <summary>
        /// Same scroll-follow script as in AD: each tick closes a tenth of the gap between the
        /// scroll position and the tracked one, rounded away from zero.
        /// </summary>
        private string script = @"
<script language='javascript'>
<!--
[lastScrollY] = 0;
function [function]()
{
	var top = document.body.scrollTop;	
   if(document.documentElement)   
      top = document.documentElement.scrollTop;   

	percent =.1*(top-[lastScrollY]);

	if(percent>0) percent = Math.ceil(percent);
	else percent = Math.floor(percent);
	obj=document.getElementById('[id]');
	if(obj!=null) {
		obj.style.pixelTop+= percent;
	}
	[lastScrollY] = [lastScrollY]+percent;
}
window.setInterval('[function]()',1)
// -->
</script>";

        public override string ToHtmlText()
        {
            string format = "<script src='/utility/script.aspx?key=tag&a=Meta.Web.Adverts&t=Meta.Web.Adverts.JsAD&p={0}'></script>";
            string groupid = Attributes["groupid"];
            // A groupid attribute is passed as it is; without one, the group name goes into p
            // instead.
            if (string.IsNullOrEmpty(groupid)) groupid = Attributes["groupname"];

            return string.Format(format, groupid);
        }

        public string ScriptString(string p)
        {
            // p may be an id or a name. "12" is used as the id, while a name, for which ToInt
            // gives -1 here, is looked up as an enumeration item.
            int groupid = Utils.ToInt(p);
            if (groupid == -1)
            {
                EnumItem item = Enumerations.GetEnumItem(p);
                if (item != null)
                {
                    groupid = item.Id;
                }
            }
            
            Advert ad = AdvertAccess.GetCurrentAdvert(groupid);
            if (ad != null && ad.State == ApproveState.Allow)
            {
                string adContent = "";
                if (ad.AdType == AdvertType.ImageOrFlash)
                {
                    string filename = "/upload/" + ad.Content;
                    if (!string.IsNullOrEmpty(ad.FileName)) filename = ad.FileName;
                    string navLink = "<{0} src='{1}' width='{2}' height='{3}'/>";
                    string ext = System.IO.Path.GetExtension(filename);
                    string imgtag = ext.ToLower() == ".swf" ? "embed" : "img";
                    if (!string.IsNullOrEmpty(ad.NavigateUrl))
                    {
                        navLink = "<a href='" + ad.NavigateUrl + "' target='_blank'>" + navLink + "</a>";
                    }
                    adContent = string.Format(navLink, imgtag, filename, ad.Width, ad.Height);
                }
                else if (ad.AdType == AdvertType.Html)
                {
                    if (!string.IsNullOrEmpty(ad.FileName))
                    {
                        adContent = Meta.Controls.IncludeControl.GetStringFromFile(ad.FileName, "gb2312");
                    }
                    else
                    {
                        // Turns each " into \" so the markup survives inside a double-quoted
                        // string.
                        adContent = ad.Content.Replace("\"", "\\\"");
                    }
                }

                if (ad.Display == AdvertDisplayStyle.Fixed) return adContent;
                else
                {
                    // clientid names the div, the scroll variable and the float function, as in
                    // AD.
                    string clientid = Attributes["clientid"];
                    int alpha = Attributes.GetInt("Alpha");
                    int left = Attributes.GetInt("left");
                    int top = Attributes.GetInt("top");
                    int right = Attributes.GetInt("right", 0);
                    Meta.Formatting.TextFormatting fmt = new Meta.Formatting.TextFormatting();
                    fmt.Add("lastScrollY", clientid + "_Y");
                    fmt.Add("id", clientid);
                    fmt.Add("function", clientid + "_float");
                    Template.Script.RegisterScript("Floater_Script_" + clientid, fmt.Format(script));

                    // The C# literal \\\" writes \" into the output, for example <div id=\"ad1\"
                    // style=\"..., which matches the escaped content.
                    string html = "<div id=\\\"" + clientid + "\\\" style=\\\"z-index:99;position:absolute;";
                    if (top > -1) html += "top:" + top.ToString() + "px;";
                    // -1 leaves a side out, and left takes precedence over right.
                    if (left > -1) html += "left:" + left.ToString() + "px;";
                    else if (right > -1) html += "right:" + right.ToString() + "px;";
                    html += "width:" + ad.Width + ";height:" + ad.Height + ";";
                    if (alpha > 0) html += "alpha(opacity=" + alpha.ToString() + ")";
                    html += "\\\">";
                    html += adContent;
                    html += "</div>";

                    return html;
                }
            }
            return "";
        }

    }
}

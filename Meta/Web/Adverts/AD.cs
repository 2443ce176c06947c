/*
 * Renders the current approved advert of a group as HTML for a portal tag. The group comes from a
 * numeric groupid attribute or, failing that, an enumeration item looked up by groupname, and
 * AdvertAccess then picks the advert. Image or Flash adverts become an img or embed tag,
 * optionally wrapped in a link. HTML adverts come from a file or from the stored content. Fixed
 * adverts are returned as they are; floating ones are wrapped in an absolutely positioned div, and
 * a per-client scroll-follow script is registered on the template.
 */
using System;
using System.IO;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.UI;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Portal;
using Meta.Portal.Tags;

namespace Meta.Web.Adverts
{
    public class AD : Tag
    {
        public AD(string expression) : base(expression) { }
        public AD(string att , string par) : base(att , par) { }

        /// <summary>
        /// Scroll-follow script whose bracketed names are the keys given to TextFormatting below.
        /// Each tick moves the element by a tenth of the gap between the page scroll and the
        /// tracked position, rounded away from zero so it never stalls short of it. With scrollTop
        /// 250 and tracked 0 it moves 25px, then 23px (22.5 rounded up), and so on until the gap
        /// closes.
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
            // -1 is taken as "no groupid". Only then is groupname consulted, and if no enumeration
            // item matches, -1 is passed on to GetCurrentAdvert.
            int groupID = Attributes.GetInt("groupid");
            string groupName = Attributes["groupname"];
            if (groupID == -1)
            {
                EnumItem item = Enumerations.GetEnumItem(groupName);
                if (item != null)
                {
                    groupID = item.Id;
                }
            }

            Advert advert = AdvertAccess.GetCurrentAdvert(groupID);
            if (advert != null && advert.State == ApproveState.Allow)
            {
                string adContent = "";
                if (advert.AdType == AdvertType.ImageOrFlash)
                {
                    // FileName, when set, wins over the upload path built from Content. The
                    // extension of whichever path is used picks embed for .swf in any letter case,
                    // and img otherwise.
                    string filename = "/upload/" + advert.Content;
                    if (!string.IsNullOrEmpty(advert.FileName)) filename = advert.FileName;
                    string navLink = "<{0} src='{1}' width='{2}' height='{3}'/>";
                    string ext = System.IO.Path.GetExtension(filename);
                    string imgtag = ext.ToLower() == ".swf" ? "embed" : "img";
                    if (!string.IsNullOrEmpty(advert.NavigateUrl))
                    {
                        // The link is wrapped around the format pattern before Format runs, so the
                        // placeholders still fill in. For example, Content "a.swf" with a
                        // NavigateUrl gives an anchor around "<embed src='/upload/a.swf' .../>".
                        navLink = "<a href='" + advert.NavigateUrl + "' target='_blank'>" + navLink + "</a>";
                    }
                    adContent = string.Format(navLink, imgtag, filename, advert.Width, advert.Height);
                }
                else if (advert.AdType == AdvertType.Html)
                {
                    if (!string.IsNullOrEmpty(advert.FileName))
                    {
                        // The file is read with the gb2312 encoding.
                        adContent = Meta.Controls.IncludeControl.GetStringFromFile(advert.FileName, "gb2312");
                    }
                    else
                    {
                        adContent = advert.Content;
                    }
                }

                if (advert.Display == AdvertDisplayStyle.Fixed) return adContent;
                else
                {
                    // The names of the script variable, the function and the div all derive from
                    // clientid, so floating adverts with different clientids keep separate scroll
                    // state.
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

                    string html = "<div id=\"" + clientid + "\" style=\"z-index:99;position:absolute;";
                    // A value of -1 leaves that side out, and left takes precedence over right:
                    // top=100, left=-1, right=20 gives "top:100px;right:20px;".
                    if (top > -1) html += "top:" + top.ToString() + "px;";
                    if (left > -1) html += "left:" + left.ToString() + "px;";
                    else if (right > -1) html += "right:" + right.ToString() + "px;";
                    // Width and Height are advert strings written verbatim into the style.
                    html += "width:" + advert.Width + ";height:" + advert.Height + ";";
                    if (alpha > 0) html += "alpha(opacity=" + alpha.ToString() + ")";
                    html += "\">";
                    html += adContent;
                    html += "</div>";

                    return html;
                }
            }
            return "";
        }


        
    }
}

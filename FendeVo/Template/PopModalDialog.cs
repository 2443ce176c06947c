/*
 * Renders fixed markup for a modal popup. It writes script tags for two resources embedded with
 * the control type, a button that opens a 400 by 300 window, and the hidden mask, container, title
 * bar and iframe that the popup scripts work with. Tag attributes are never read, so every
 * rendering yields the same text and element ids.
 */
using System;
using Meta.Portal.Tags;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal;

namespace FendeVo.Template
{
    public class PopModalDialog : Tag
    {
        public PopModalDialog(string expression)
            : base(expression)
        {

        }

        public PopModalDialog(string att, string par)
            : base(att, par)
        {

        }
        public override string ToHtmlText()
        {

            // The name is fully qualified because inside this class the bare name would mean this
            // tag class itself; the type anchors the resource URL lookups.
            Type t = typeof(Meta.Web.Controls.PopModalDialog);
            string str;
            // Stacking order runs mask 200, container 201, iframe 202, title bar 203, and the mask
            // and container start hidden with display none. showPopWin, catchTitleBar and
            // hidePopWin are not defined in this markup.
            str = "<script src=\""+Meta.Web.ResourceManager.GetWebResourceUrl(t,"Meta.Web.Resources.common.js")+"\" type=\"text/javascript\"></script>\n"+
                    "<script src=\"" + Meta.Web.ResourceManager.GetWebResourceUrl(t,"Meta.Web.Resources.subModal.js") +"\" type=\"text/javascript\"></script>\n"+
                    "<button onclick=\"javascript:showPopWin('', 400, 300, 'eeee');\" id=\"PopModalDialog1\">show modal window</button>" +
                    "<div id=\"popupMask\" style=\"position:absolute;z-index:200;top:0px;left:0px;width:100%;height:100%;filter:alpha(opacity=30);display:none;background-color:#C0C0FF;\">\n</div>" +
                    "<div id=\"popupContainer\" style=\"position:absolute;z-index:201;top:0px;left:0px;display:none;padding:0px;\">\n"+
                    "<div id=\"popupInner\" style=\"border:2px solid #000000;background-color:#ffffff;\">\n" +
                    "<div id=\"popupTitleBar\" onMouseDown=\"catchTitleBar()\" onSelectStart=\"return false\" style=\"cursor:move;height:1.3em;padding:5px;font-weight:bold;padding:5px;position:relative;z-index:203;background-color:#486CAE;color:#ffffff;border-bottom:2px solid #000000;border-top:1px solid #78A3F2;border-left:1px solid #78A3F2;border-right:1px solid #204095;\">\n"+
                    "<div id=\"popupTitle\" style=\"font-size:1.1em;float:left;\">\n</div>"+
                    "<div id=\"popupControls\" style=\"float:right;cursor:pointer;cursor:hand;\">\n"+
                    "<img border=\"0\" src=\""+Meta.Web.ResourceManager.GetWebResourceUrl(t,"Meta.Web.Resources.common.js") + "\" onclick=\"hidePopWin(false);\" />\n</div>\n"+
                    "</div>" +
                    "<iframe style=\"width:100%;height:100%;background-color:transparent;margin: 0px;position: relative;z-index: 202;\" scrolling=\"auto\" frameborder=\"0\" allowtransparency=\"true\" id=\"popupFrame\" name=\"popupFrame\" width=\"100%\" height=\"100%\"></iframe>\n" +
                    "</div>\n</div>" ;
            return str;
        }
    }
}

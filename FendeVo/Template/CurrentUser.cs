/*
 * Emits an empty div and queues a track request to /utility/track.aspx, passing the loged and
 * login attributes; the response goes into that div.
 */
using System;
using Meta.Portal;
using Meta.Portal.Tags;
namespace FendeVo.Template
{
    public class CurrentUser : Tag
    {
        public CurrentUser(string expression): base(expression)
        {
        
        }

        public CurrentUser(string att, string par) : base(att, par)
        { 
        
        }

        public override string ToHtmlText()
        {
            string id = this.Attributes["tagid"]; 
            if (string.IsNullOrEmpty(id)) {
                // A new GUID gives the div a unique id when tagid is missing or empty.
                id = Guid.NewGuid().ToString();
            }
            string ss = "<div id='"+id+"'></div>";

            PageTrack pt = new PageTrack();
            pt.PostUrl = "/utility/track.aspx";
            pt.ReceiveElement = id; 
            string c  = string.Format("y={0}&n={1}",this.Attributes["loged"],this.Attributes["login"]);
            // Carriage returns and line feeds are stripped so the value stays on one line.
            c = c.Replace("\n","");
            c = c.Replace("\r", "");
            pt.Add("currentUser", c);
            this.Template.Track.Add(pt); 
            return ss;
        }
    }
}

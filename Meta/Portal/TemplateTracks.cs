/*
 * Collects page tracks and, when there is at least one, turns them into one script block on the
 * template. Each track contributes a numbered function, and a wrapper ___track function calls them
 * in order and runs as soon as the script loads. Ajax method support is registered on the template
 * before the script is added.
 */
using System.Collections.Generic;
using System.Text;

namespace Meta.Portal
{
    public class TemplateTracks
    {
        private List<PageTrack> tracks = new List<PageTrack>();

        public void Add(PageTrack track)
        {
            tracks.Add(track);
        }

        public void Register(Template template)
        {
            // With no tracks, neither Ajax support nor the script block is registered.
            if (tracks.Count == 0)
                return;
            template.Script.RegisterAjaxMethod(true);
            StringBuilder strb = new StringBuilder();
            strb.Append("<script type='text/javascript'>\n");
            int i = 1;
            string func = "";
            foreach (PageTrack track in tracks)
            {
                // The counter advances only for tracks that returned script, so names stay
                // consecutive: if the second of three tracks returns nothing, the third is
                // registered as ___track2.
                string ret = track.Register("___track" + i.ToString());
                if (!string.IsNullOrEmpty(ret))
                {
                    strb.Append(ret);
                    func += "___track" + i.ToString() + "();\n";
                    i++;
                }
            }

            strb.Append("function ___track(){\n");
            strb.Append(func);
            strb.Append("}\n");

            strb.Append("___track();\n");
            strb.Append("</script>\n");
            template.Script.RegisterScript("____track", strb.ToString());
        }
    }
}

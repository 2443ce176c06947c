/*
 * Renders the tag as an embed element that plays the file attribute through the application's
 * player under /admin/data. Autoplay and size come from the auto, w and h attributes.
 */
namespace Meta.Contents.Tags
{
    using Meta;
    using Meta.Contents;
    using Meta.Generating.Tags;

    public class Flv : Tag
    {
        /// <summary>
        /// Format slots are 0 for the player url, 1 for the file, 2 for the autoplay flag, 3 for
        /// the width and 4 for the height.
        /// </summary>
        private static string embed = "<embed src='{0}' allowfullscreen='true'  flashvars='vcastr_file={1}&IsAutoPlay={2}'  pluginspage='http://www.macromedia.com/go/getflashplayer' type='application/x-shockwave-flash' width='{3}' height='{4}'></embed>";

        public Flv(string expression) : base(expression)
        {

        }

        public Flv(string att,string par) : base(att, par)
        {

        }

        public override string RenderContents()
        {
            string url = MContext.ApplicationPath + "/admin/data/Flvplayer.swf";
            string param=base.Attributes["file"];
            // The auto attribute becomes "1" or "0" in the flashvars.
            string autoPlay= Attributes.GetBool("auto")?"1":"0";
            int w, h;
            // 400 and 250 are the defaults given to GetInt for w and h.
            w = Attributes.GetInt("w", 400);
            string width =w.ToString();
            h = Attributes.GetInt("h", 250);
            string height =h.ToString();
            return string.Format(embed, url, param, autoPlay, width, height);
        }
    }
}

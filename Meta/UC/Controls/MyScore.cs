/*
 * Renders the current user's scores as a definition list. Every decimal property of UserScore
 * becomes a term/value pair, with names and units supplied by the UCScoreset provider or, when
 * none is found, by DefaultScoreSet.
 */
using Meta.Web.Controls;
using Meta.Controls;
using System.Web.UI;
using System.Reflection;
using Meta.Web.Configuration;
using Meta;
using System.Web.UI.WebControls;

namespace Meta.UC.Controls
{
    public class MyScore:System.Web.UI.WebControls.WebControl
    {
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                // Making the outer element a dl places the dt/dd pairs written in RenderContents
                // inside it.
                return HtmlTextWriterTag.Dl; 
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            IScoreset set = ProviderManager.Instance("UCScoreset") as IScoreset;
            if (set == null)
            {
                set = new DefaultScoreSet();
            }
            UserScore score = Scores.GetScore(Meta.MContext.Current.User.UserId);
            PropertyInfo[] propertyInfos = typeof(UserScore).GetProperties();
            foreach (PropertyInfo p in propertyInfos)
            {
                if (p.PropertyType == typeof(decimal))
                {
                    string name = set.ExtendName(p.Name);
                    // An empty extended name hides that score. DefaultScoreSet never returns one,
                    // so it shows every decimal property under its own name with the 点 unit.
                    if (name != "")
                    {
                        writer.Write("<dt>" + name + ":</dt><dd>" + p.GetValue(score, null) + set.Unit(p.Name) + "</dd>");
                    }
                }
            }
        }
    }
    /// <summary>
    /// 默认积分设置
    /// </summary>
    public class DefaultScoreSet : IScoreset
    {

        public string ExtendName(string extend)
        {
            return extend;
        }

        public string Unit(string extend)
        {
            return "点";
        }

        public decimal Initial(string extend)
        {
            return 0M;
        }
    }
}

/*
 * Renders the current user's scores as a span of labeled values, one for each public property of
 * UserScore except UserId. UserScoreset turns property names into display names and units, and a
 * property whose display name comes back empty is skipped.
 */
using System;
using Meta.Contents;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Passport;

namespace Meta.Member.Controls
{
    public class ScoreView : WebControl
    {
        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Span;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            UserScore s = Scores.GetScore(Users.CurrentUser.UserId);
            // Because the properties are read by reflection, a new UserScore property shows here
            // once UserScoreset gives it a name.
            System.Reflection.PropertyInfo[] properties = typeof(UserScore).GetProperties();
           
                foreach (System.Reflection.PropertyInfo p in properties)
                {
                    if (p.Name == "UserId")
                        continue;
                    string name = UserScoreset.ExtendName(p.Name);
                    if (name != "")
                        writer.Write("<span><b>" + name + ":</b>" + p.GetValue(s, null).ToString() + UserScoreset.Unit(p.Name) + "</span>");
                }
        }
    }
    
}

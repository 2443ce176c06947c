/*
 * Writes JavaScript document.write calls into a Literal, driven by the comma-separated key query
 * value. totalview and totalreply write counters of the content named by id and t. tag loads a
 * named assembly from the bin folder, creates type t if it is a concrete class implementing
 * IGetScript, and writes its script for p. Keys are matched case-insensitively and unknown keys
 * are ignored. Any exception becomes an HTML comment naming only the exception type.
 */
using System;
using System.Web;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Portal.Channels;

namespace FendeVo.Controls
{
    /// <summary>
    /// <b>Totalview</b>
    /// <para>直接输出页面的TotalView属性</para>
    /// <para>http://localhost/scripting.aspx?key=TotalView</para>
    /// <para>http://localhost/scripting.aspx?key=TotalView,TotalReply</para>
    /// </summary>
    public class Scripting : Literal
    {
        protected override void OnLoad(EventArgs e)
        {
            string keys= Page.Request["key"];
            if (string.IsNullOrEmpty(keys))
            {
                // With no key, the literal keeps its existing text.
                return;
            }
            string[] ks = keys.Split(',');
            Meta.Web.CurrentContext context = MContext.Current;
            try
            {
                foreach (string k in ks)
                {
                    // Lower-cased, so TotalView and totalview both match.
                    string key = k.ToLower();
                    if (key == "totalview")
                    {
                        Content content = GetContent();
                        if (content != null)
                        {
                            // Appended, so several counter keys produce several write calls.
                            this.Text += "document.write('" + content.TotalView.ToString() + "');";
                        }
                    }
                    else if (key == "totalreply")
                    {
                        Content content = GetContent();
                        if (content != null)
                        {
                            this.Text += "document.write('" + content.TotalReply.ToString() + "');";
                        }
                    }
                    else if (key == "tag")
                    {
                        string a = context.QueryString["a"];
                        string t = context.QueryString["t"];
                        string p = context.QueryString["p"];
                        if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(t))
                        {
                            // Assigned rather than appended, replacing output from earlier keys;
                            // the other tag branches below also replace Text.
                            this.Text = "document.write('<!--未指定a或t参数-->')";
                            continue;
                        }
                        // Names containing invalid file-name characters or .. are skipped without
                        // any output.
                        if (a.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || a.Contains(".."))
                        {
                            continue;
                        }
                        try
                        {
                            Assembly asm = Assembly.LoadFrom(MContext.Current.MapPath("~/bin/" + a + ".dll"));
                            Type type = asm.GetType(t);
                            // Only concrete classes implementing IGetScript are created; anything
                            // else is skipped silently.
                            if (type == null || !type.IsClass || type.IsAbstract || !typeof(IGetScript).IsAssignableFrom(type))
                            {
                                continue;
                            }
                            IGetScript gs = type.Assembly.CreateInstance(type.FullName) as IGetScript;
                            // The script string is placed as is inside a double-quoted JavaScript
                            // literal.
                            this.Text = "document.write(\"" + gs.ScriptString(p) + "\")";
                        }
                        catch (Exception ex)
                        {
                            // A load or run failure for this key yields a comment naming only the
                            // exception type.
                            this.Text = "document.write('<!--" + ex.GetType().Name + "-->')";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.Text = "document.write('<!--" + ex.GetType().Name + "-->')";
            }
            base.OnLoad(e);
        }

        private Content GetContent()
        {
            Meta.Web.CurrentContext context = MContext.Current;
            Guid id = context.GetGuidFromQueryString("id");
            string t = Page.Request["t"];
            // When Utils.ToInt gives 0 or more, t is treated as a type index and mapped to its
            // code; otherwise t is used as the code itself.
            int i = Utils.ToInt(t);
            if (i > -1)
            {
                t = FendeVo.Configuration.ContentConfiguration.GetCode(i);
            }
            return Contents.GetContent(t, id,false);
        }
    }
}

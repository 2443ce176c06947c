/*
 * Resolves template variables into text when pages are generated. GetContextItem lowercases the
 * variable before any checks, so every match and every returned key is lowercase. It first handles
 * fixed names (sortid, sort), then "N:text" definitions that apply to a single channel, then
 * u:path and d: literals. Anything left goes to GetValue, which handles the prefixes h:, q:, s:
 * and u:. An unknown or empty result always comes back as "" rather than null.
 */
using System;
using System.Web;
using Meta.Generating;
using Meta.Generating.Tags;
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 默认个性标签处理类
    /// </summary>
    public class DefaultTemplateContextHandler : TemplateContextHandler
    {
        public override string GetContextItem(string variable, Attributes param)
        {
            if (string.IsNullOrEmpty(variable))
            {
                return "";
            }

            // Because of this, "d:Hello" returns "hello" and "q:Id" reads the query key "id".
            variable = variable.ToLower();


            if (variable == "sortid")
            {
                // Always "-1", whatever the parameters are.
                return "-1";
            }

            if (variable == "sort")
            {
                // A positive sortid returns that dictionary item's Code; a missing item or a
                // sortid of zero or less gives "".
                int sortid = param.GetInt("sortid");
                if (sortid > 0)
                {
                    EnumItem ei = Dictionarys.GetDDItem(sortid);
                    if (ei != null)
                    {
                        return ei.Code;
                    }
                }

                return "";
            }

            // 处理多个栏目中的定义
            if(variable.IndexOf(":")>0)
            {
                // With channelid 3, "3:text" gives "text" and "4:text" gives "". Any single-colon
                // variable reaches the later u:path, d: and GetValue handling only when
                // TypeParse.ToInt yields -1 or less for its prefix.
                string[] ts=variable.Split(':');
                if (ts.Length == 2)
                {
                    int channel = TypeParse.ToInt(ts[0]);
                    int ci = TypeParse.ToInt(param["channelid"]);
                    if(channel > -1)
                    {
                        if (channel != ci)
                        {
                            return "";
                        }
                        else
                        {
                            return ts[1];
                        }
                    }
                }
            }

            string value = "";
            if (variable == "u:path")
            {
                // Points to the template folder under the application path, with SiteUrl added in
                // front when the site is set to use absolute paths.
                value = Urls.ResolveUrl(MContext.ApplicationPath, TemplateHelper.GetTemplatePath);
                SiteConfig sc = SiteConfig.GetConfig();
                if (sc.AbsolutePath)
                {
                    value = sc.SiteUrl + value;
                }


                return value;
            }

            if (variable.Length > 2 && variable.Substring(0, 2) == "d:")
            {
            
                // "d:" returns the rest of the variable as literal, already lowercased text.
                value = variable.Substring(2);
                return value;
            }
            
            //值定义的情况下
            value = GetValue(variable, param);
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return value;
            

        }
        private string GetValue(string definition, Attributes param)
        {
            // A definition of two characters or fewer gives "".
            if (definition.Length > 2)
            {
                string type = definition.ToLower().Substring(0, 2);
                string key = definition.Substring(2);

                // 指定栏目编号的定义
                if (type[1].ToString() == ":" && TypeParse.ToInt(type[0]) > 0)
                {
                    // Compares the channelid parameter with the single prefix character, so only a
                    // one-character channel id can match.
                    if (param["channelid"] == type[0].ToString())
                    {
                        return key;
                    }
                    return "";
                }

                switch (type)
                {
                    // 添加栏目相关
                    case "h:":

                        // "h:" returns its key only when the channelid parameter converts to a
                        // value below zero.
                        int channelId = TypeParse.ToInt(param["channelid"]);
                        if (channelId < 0)
                        {
                            return key;
                        }
                        return "";
                    // 直接读取Request中的值
                    case "q:":

                        // The query string value is HTML-encoded before it goes into the page.
                        return HttpUtility.HtmlEncode(MContext.QueryString[key]);
                    // 网站配置选项
                    case "s:":
                        object v = SiteConfig.GetValue(key);
                        if (v != null)
                        {
                            // Returns the string form of the site setting, or "" when there is no
                            // value.
                            return v.ToString();
                        }
                        return "";

                    // 获取相关栏目页面链接
                    case "u:":

                        // "u:5" gives channel 5's Url, "u:5_a_b_c" gives ch.PageUrl("a","b","c"),
                        // and "u:?" takes the channel from the channelID parameter.
                        string[] ks = key.Split('_');
                        key = ks[0];
                        int channel = TypeParse.ToInt(key);
                        if (key == "?")
                        {
                            channel = TypeParse.ToInt(param["channelID"]);
                        }
                        // A channel id of -1 links to the site root.
                        if (channel == -1)
                        {
                            return SiteConfig.GetConfig().SiteUrl;
                        }

                        Channel ch = Channels.GetChannel(channel);
                        if (ch != null)
                        {
                            if (ks.Length == 4)
                            {
                                // The page form needs exactly four parts; any other count falls
                                // back to the channel's Url.
                                return ch.PageUrl(ks[1], ks[2], ks[3]);
                            }
                            return ch.Url;
                        }
                        // An unknown channel also falls back to the site URL.
                        return SiteConfig.GetConfig().SiteUrl;
                }
            }

            return "";
        }
    }

}

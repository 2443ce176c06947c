/*
 * Resolves template variables written as a two-character prefix followed by a name. "q:" reads the
 * query string, "u:" gives a channel URL and "s:" gives a site setting, with prefixes matched
 * ignoring case. Definitions with no such prefix, or of two characters or fewer, go to
 * VariableValue. VariableValue returns an empty string unless a subclass overrides it.
 */
using System;
using Meta.Portal;
using System.Web;
using System.Collections.Specialized;

using Meta.Web;
using Meta;
using Meta.Portal.Channels;
using Meta.Web.Configuration;
using Meta.Web.Common;



namespace FendeVo
{
    public class GlobalVariable :VariableProvider
    {

    
        public override string GetVariableValue(string definition, NameValueCollection param)
        {

            if (definition.Length > 2)
            {
                string def = definition.ToLower().Substring(0, 2);
                string txt = definition.Substring(2);
                switch (def)
                {
                    case "q:":
                        return MContext.Current.QueryString[txt];
                    case "u:":


                        // The text after "u:" is a channel id, or "?" to use the channelID entry
                        // of param; for example "u:12" returns channel 12's Url. An id of -1,
                        // whether written out or caused by a parse failure, returns the host URL,
                        // and so does an unknown channel.
                        int id = IntParse(txt);
                        if (txt == "?")
                        {
                            id = IntParse(param["channelID"]);
                        }
                        if (id == -1)
                        {
                            return MContext.Current.HostUrl;
                        }
                        Channel c = ChannelManager.GetChannel(id);
                        if (c != null)
                        {
                            return c.Url;
                        }
                        return MContext.Current.HostUrl;
                    case "s:":
                        // The name "templateteme", in any case, returns the current theme code
                        // with "default" as the fallback; any other name is looked up in
                        // GeneralConfig.
                        if (txt.ToLower() == "templateteme")
                        {
                            return CurrentTemplateTheme("default");
                        }
                        return GeneralConfig.GetValue(txt);


                  
                }
            }




            return VariableValue(definition, param);
        }

        /// <summary>
        /// Any parse failure, including null input, gives -1.
        /// </summary>
        int IntParse(string p)
        {
            try { return int.Parse(p); }
            catch { return -1; }
        }



        protected virtual string VariableValue(string definition, NameValueCollection param)
        {
            return "";
        }

        /// <summary>
        /// Maps the site's TemplateTheme number to an enumeration item and returns its Code, or def
        /// when no item exists.
        /// </summary>
        public override string CurrentTemplateTheme(string def)
        {
            int siteTheme = SiteConfig.Instance().TemplateTheme;
            EnumItem item = Enumerations.GetEnumItem(siteTheme);
            if(item!=null)
            {
                return item.Code;
            }
            return def ;
        }

       
    }
}

/*
 * Holds the fixed permission ids that the console pages check, plus a lazily built list pairing
 * each console area with a localized caption. The list is created on first access, cached in a
 * static field and returned as the same instance from then on. EnumFactor is the offset that turns
 * an enumeration item id into its permission id.
 */
using System.Collections.Generic;
using System.Text;
using Meta.UC;

namespace FendeVo.Publishing
{
    public class ConsolePermissions
    {
        public static int TemplateConsole = 9005;
        public static int ModuleConsole = 9002;
        public static int SystemConsole = 9003;

        #region 栏目权限

        public static int HtmlAdmin = 9006;

        public static int CommentAdmin = 9007;

        public static int SpecialAdmin = 9008;

        public static int ChannelAdmin = 9009;

        #endregion

        /// <summary>
        /// Built once; its captions are looked up only at first access and reused on every later
        /// call.
        /// </summary>
        static List<CMSPermission> consoles;

        public static List<CMSPermission> GetConsolePermissions
        {
            get
            {
                if (consoles == null)
                {
                    consoles = new List<CMSPermission>();
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("management_member"), Meta.UC.Validator.MemberAdmin));
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("management_template"), TemplateConsole));
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("management_system"), SystemConsole));
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("management_module"), ModuleConsole));
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("channel_manage"), ChannelAdmin));
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("channel_special"), SpecialAdmin));
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("channel_comment"), CommentAdmin));
                    consoles.Add(new CMSPermission(Meta.MContext.GetString("channel_build"), HtmlAdmin));
                }
                return consoles;
            }
        }

        /// <summary>
        /// Added to an enumeration item id to get that item's permission id, e.g. item 12 is
        /// checked as permission 6012.
        /// </summary>
        public static int EnumFactor = 6000;
    }
}

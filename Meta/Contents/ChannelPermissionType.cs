/*
 * Defines the three channel-related permission operations, with ids 1, 2 and 3. Each operation is
 * paired with a $-prefixed name key and a help key.
 */
using System.Collections.Generic;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 栏目相关角色设置
    /// </summary>
    public class ChannelPermissionType : IPermissionType
    {
        public const int ChannelAdmin = 1;
        public const int SpecialAdmin = 2;
        public const int SimpleAdmin = 3;

        #region IPermissionType 成员

        public List<Operate> GetOperates()
        {
            // Builds a new list on every call, so callers can change the result without affecting
            // other callers.
            return new List<Operate>(){
                 new Operate(ChannelAdmin, "$Manage$Channels", "$ChannelAdminHelp"),
                 new Operate(SpecialAdmin, "$Manage$Special", "$SpecialAdminHelp"),
                 new Operate(SimpleAdmin, "$Special$Singlepage", "$SimpleAdminHelp")
             };
        }

        #endregion
    }
}

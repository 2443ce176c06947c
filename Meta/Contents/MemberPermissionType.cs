/*
 * Lists the two operations of the member permission, creating users and managing permissions,
 * keyed by the UserAdmin and PermissionAdmin constants.
 */
using System.Collections.Generic;
using Meta.Passport;


namespace Meta.Contents
{
    public class MemberPermissionType : IPermissionType
    {
        public const int UserAdmin = 1;
        public const int PermissionAdmin = 2;

        #region IPermissionType 成员

        public List<Operate> GetOperates()
        {
            return new List<Operate>()
            {
                new Operate(UserAdmin,"$Create$User",""),
                new Operate(PermissionAdmin,"$Permissions$Manage",""),
            };
        }
        #endregion
    }
}

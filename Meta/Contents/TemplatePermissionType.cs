/*
 * Declares the single template-management operation, TPAdmin with value 1, for the permission
 * system.
 */
using System.Collections.Generic;
using Meta.Passport;
using Operate = Meta.Passport.Operate;
using Meta.Data;
using Meta.Contents;
using System.Web;

namespace Meta.Contents
{
    /// <summary>
    /// 模板管理权限
    /// </summary>
    public class TemplatePermissionType : IPermissionType
    {
        public const int TPAdmin = 1;

        public List<Operate> GetOperates()
        {
            return new List<Operate>(new Operate[]{
            new Operate(TPAdmin,"$Manage","")});
        }
    }
}

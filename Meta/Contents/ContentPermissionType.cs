/*
 * Three IPermissionType implementations, each returning the list of operations that can be granted
 * under one kind of permission. EnumPermissionType builds its list from the dictionary items of
 * one enum type. SystemPermissionType and ContentPermissionType return fixed lists built from
 * their own constants. Each Operate takes an id, a name and a help or description string.
 */
using System.Collections.Generic;
using Meta.Passport;
using Operate = Meta.Passport.Operate;
using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 枚举类型权限类型
    /// </summary>
    public class EnumPermissionType : IPermissionType
    {
        private EnumType enumType;

        public EnumPermissionType(EnumType etype)
        {
            this.enumType = etype;
        }

        #region IPermissionType 成员
        public List<Operate> GetOperates()
        {
            List<Operate> list = new List<Operate>();
            // Reads the dictionary items of this enum type's code, one operation per item.
            List<EnumItem> ids = Dictionarys.GetDDEnums(enumType.Code);
            foreach (EnumItem item in ids)
            {
                // The third argument joins the enum type and the code without a separator: type
                // "area" with code "north" gives "areanorth".
                list.Add(new Operate(item.Id,item.Code,item.EnumType+item.Code));
            }
            return list;
        }

        #endregion
    }

    /// <summary>
    /// 系统权限类型
    /// </summary>
    public class SystemPermissionType : IPermissionType
    {
        /// <summary>
        /// 系统配置管理权限
        /// </summary>
        public const int ConfigAdmin = 1;

        /// <summary>
        /// 扩展管理权限
        /// </summary>
        public const int ExtendAdmin = 2;

        /// <summary>
        /// 数据返回权限
        /// </summary>
        public const int DataAdmin = 3;

        #region IPermissionType 成员
        public List<Operate> GetOperates()
        {
            // The ids are the ConfigAdmin, ExtendAdmin and DataAdmin constants, 1 to 3.
            return new List<Operate>() {
                new Operate(ConfigAdmin, "$Site$Config", ""), 
                new Operate(ExtendAdmin, "$Expand$Module", ""), 
                new Operate(DataAdmin, "$Data$Manage", "") };
        }

        #endregion
    }

    /// <summary>
    /// 内容类型
    /// </summary>
    public class ContentPermissionType : IPermissionType
    {
        /// <summary>
        /// 列
        /// </summary>
        public const int List = 0;

        /// <summary>
        /// These constants are the ids passed to Operate in GetOperates. They run from 0 (List) to
        /// 6 (Admin).
        /// </summary>
        public const int View = 1;

        public const int Edit = 2;

        public const int Add = 3;

        public const int Delel = 4;

        public const int Reply = 5;

        public const int Admin = 6;

        #region IPermissionType 成员

        public List<Operate> GetOperates()
        {
            // The list is not in numeric order: Add (3) comes before Edit (2).
            return new List<Operate>() { 
                new Operate(List, "$List", "$ListHelp"), 
                new Operate(View, "$View", "$ViewHelp"),
                new Operate(Add, "$Release", "$AddHelp"), 
                new Operate(Edit, "$Edit", "$EditHelp"), 
                new Operate(Delel, "$Delete", "$DeleteHelp"), 
                new Operate(Reply, "$Comment", "$ReplyHelp"), 
                new Operate(Admin, "$Admin", "$AdminHelp") };
        }
        #endregion
    }
}

/*
 * Defines the XML-serialisable admin menu tree. A MainMenuItem holds named groups plus its own
 * list of permission operations, and each MenuGroup holds its child plugin menus. MainMenuItem
 * also acts as a plugin type, using its ID and Name as the permission ID and name, and its
 * Permissions list as the permission type.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using System.Xml.Serialization;
using Meta.Passport;
using Operate = Meta.Passport.Operate;

namespace Meta.Contents
{
    /// <summary>
    /// 菜单组
    /// </summary>
    [Serializable]
    public class MenuGroup
    {
        string name = "";
        /// <summary>
        /// 名称
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        List<PluginMenu> childmenus = new List<PluginMenu>();
        /// <summary>
        /// 插件菜单
        /// </summary>
        [XmlArray("Childs")]
        public List<PluginMenu> Childs
        {
            get { return childmenus; }
            set { childmenus = value; }
        }
    }

    /// <summary>
    /// 菜单项
    /// </summary>
    [Serializable]
    public class MainMenuItem : IPluginType
    {
        string name = "";
        int id;
        /// <summary>
        /// 插件ID
        /// </summary>
        [XmlAttribute("ID")]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 菜单显示名称
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 子菜单分组
        /// </summary>
        List<MenuGroup> groups = new List<MenuGroup>();
        /// <summary>
        /// 子菜单
        /// </summary>
        [XmlArray("Groups")]
        public List<MenuGroup> Groups
        {
            get { return groups; }
            set { groups = value; }
        }

        /// <summary>
        /// 权限
        /// </summary>
        List<Operate> permissions = new List<Operate>();

        /// <summary>
        /// 权限
        /// </summary>
        [XmlArray("Permissions")]
        public List<Operate> Permissions
        {
            get { return permissions; }
            set { permissions = value; }
        }
        /// <summary>
        /// 是否有自定义权限
        /// </summary>
        public bool HasOperate
        {
            // False both for a null list and for an empty one.
            get { return Permissions != null && Permissions.Count > 0; }
        }

        #region IPluginType 成员

        public int PermissionId
        {
            get { return this.ID; }
        }

        public string PermissionName
        {
            get { return this.Name; }
        }

        public IPermissionType PermissionType
        {
            // Wraps the current Permissions list in a new EmptyPermission on each read.
            get { return new EmptyPermission(this.Permissions); }
        }

        #endregion
    }
}

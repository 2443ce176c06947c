/*
 * Describes one plugin as read from XML: its ID, code, display name, flags, score rule,
 * permissions and child menus. Two items are equal when their Code strings match. Code also keys
 * the EntityConfig lookup that yields the entity, its runtime type and a new instance. As a plugin
 * type it exposes ID and Name as the permission ID and name.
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
    /// 插件
    /// </summary>
    [Serializable]
    public class PluginItem : IPluginType
    {
        private string code = "";
        bool allowExtend;

        /// <summary>
        /// 是否启用
        /// </summary>
        [XmlAttribute("Enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// 是否允许扩展
        /// </summary>
        [XmlAttribute("AllowExtend")]
        public bool AllowExtend
        {
            get { return allowExtend; }
            set { allowExtend = value; }
        }

        /// <summary>
        /// 更多查询代码
        /// </summary>
        [XmlAttribute("MoreCode")]
        public string MoreCode
        {
            get { return moreCode; }
            set { moreCode = value; }
        }
        /// <summary>
        /// 是否人为可见
        /// </summary>
        [XmlAttribute("Visible")]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        int id;
        /// <summary>
        /// ID
        /// </summary>
        [XmlAttribute("ID")]
        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        string name = "";
        /// <summary>
        /// 可见名称
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 代码
        /// </summary>
        [XmlAttribute("Code")]
        public string Code
        {
            get { return code; }
            set { code = value; }
        }

        
        string scoreRule = "";
        /// <summary>
        /// 规则
        /// </summary>
        [XmlAttribute("ScoreRule")]
        public string ScoreRule
        {
            get { return scoreRule; }
            set { scoreRule = value; }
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

        List<PluginMenu> childmenus = new List<PluginMenu>();
        /// <summary>
        /// 插件菜单
        /// </summary>
        [XmlArray("ChildMenus")]
        public List<PluginMenu> ChildMenus
        {
            get { return childmenus; }
            set { childmenus = value; }
        }
        /// <summary>
        /// Plugins are enabled and visible unless the XML says otherwise, and have no more-code by
        /// default.
        /// </summary>
        bool enabled = true;
        string moreCode = "";
        bool visible = true;

        /// <summary>
        /// 是否有更多设置
        /// </summary>
        public bool HasMore
        {
            get {
                // True for any non-empty MoreCode.
                return !string.IsNullOrEmpty(this.moreCode);
            }
        }
        /// <summary>
        /// 是否有二级菜单
        /// </summary>
        public bool HasMenu
        {
            get
            {
                return ChildMenus != null && ChildMenus.Count > 0;
            }
        }
        /// <summary>
        /// 是否有自定义权限
        /// </summary>
        public bool HasOperate
        {
            get { return Permissions != null && Permissions.Count > 0; }
        }

        /// <summary>
        /// 比较代名
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public  override bool Equals(object obj)
        {
            // Only Code is compared, so items with different IDs or names but the same code are
            // equal. Two null codes also count as equal, and an object that is not a PluginItem
            // never does.
            PluginItem item = obj as PluginItem;
            if (item == null) return false;
            return item.Code == this.Code;
        }
        /// <summary>
        /// 获取hashcode
        /// </summary>
        /// <returns></returns>
        public override int  GetHashCode()
        {
            // The hash comes from Code, so items that are equal by Code hash alike.
            return Code == null ? 0 : Code.GetHashCode();
        }

        /// <summary>
        /// 获得实体
        /// </summary>
        /// <returns></returns>
        public Entity GetEntity()
        {
            // Returns whatever FindNode gives for Code, which may be null.
            return EntityConfig.GetConfig().FindNode(Code);
        }
        /// <summary>
        /// 获得类型
        /// </summary>
        public Type Type
        {
            get
            {
                // Each read repeats the config lookup. entity.Assembly is passed to Type.GetType
                // as a type name, which returns null when the type cannot be found.
                Entity entity = EntityConfig.GetConfig().FindNode(Code);
                if (entity == null) return null;
                return  Type.GetType(entity.Assembly );
            }
        }
        /// <summary>
        /// 创建一个组件实例
        /// </summary>
        /// <returns></returns>
        public  object CreateInstance()
        {
            // Reads Type twice, so the config lookup runs twice. Activator needs a public
            // parameterless constructor and throws otherwise.
            if(Type == null)return null;
            return Activator.CreateInstance(Type);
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
            // A new EmptyPermission wrapping Permissions is made on each read.
            get { return new EmptyPermission(this.Permissions); }
        }

        #endregion
    }
}

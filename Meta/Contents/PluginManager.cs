/*
 * Saves plugin registrations into configuration through ConfigManager. AddEntity appends an Entity
 * to EntityConfig. AddApp and AddPlugin follow the same steps on different nodes, Apps[0] and
 * Items[1]. First they stop if a child menu with the same name already exists, ignoring case. Then
 * they take an id from AppSoft.NextAppId and add an Operate permission with that id unless one
 * exists. Finally they add a menu whose PermissionFlag is that id and save the config.
 */
using System;

using System.Xml.Serialization;

using Meta.Passport;
using Operate = Meta.Passport.Operate;
using Meta.Platform.ComponentModel;
using Meta.Data;


namespace Meta.Contents
{
    /// <summary>
    /// 插件管理，处理插件表、插件权限关系、插件在后台菜单显示
    /// </summary>
    public class PluginManager
    {
        public static void AddEntity(string name, string code, string type, string control, string table, string pkid)
        {
            // Nothing checks for an existing code, so calling this twice with the same code adds
            // two entries.
            EntityConfig config = EntityConfig.GetConfig();
            Entity entity = new Entity();
            entity.Code = code;
            entity.Assembly = type;
            entity.Table = table;
            entity.Control = control;
            entity.Name = name;
            entity.ID = pkid;
            config.Items.Add(entity);
            ConfigManager.SaveConfig(config);
        }

        /// <summary>
        /// 增加菜单
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="url"></param>
        public static void AddApp(string menu, string url)
        {
            PluginConfig config = PluginConfig.GetConfig();

            // A name match returns before any id is read or the config is saved.
            foreach (PluginMenu m in config.Apps[0].ChildMenus)
            {
                if (m.Name.Equals(menu, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            // AddApp reads the id after the name check, while AddPlugin reads it before.
            int appId = AppSoft.NextAppId;

            bool exists = false;
            // If a permission with this id already exists, it is reused and only the menu entry is
            // added.
            foreach (Operate o in config.Apps[0].Permissions)
            {
                if (o.Id == appId)
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                Operate p = new Operate();
                p.Id = appId;
                p.Name = menu;
                config.Apps[0].Permissions.Add(p);
            }
            PluginMenu entity = new PluginMenu();
            entity.Name = menu;
            // PermissionFlag ties the menu entry to the Operate permission by its id.
            entity.PermissionFlag = appId;
            entity.Url = url;
            config.Apps[0].ChildMenus.Add(entity);

            ConfigManager.SaveConfig(config);

        }

        public static void AddPlugin(string menu, string url)
        {
            int appId = AppSoft.NextAppId;

            PluginConfig config = PluginConfig.GetConfig();

            foreach (PluginMenu m in config.Items[1].ChildMenus)//只有二级菜单列表
            {
                if (m.Name.Equals(menu, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }

            bool exists = false;
            foreach (Operate o in config.Items[1].Permissions)
            {
                if (o.Id == appId)
                {
                    exists = true;
                    break;
                }
            }
            if (!exists)
            {
                Operate p = new Operate();
                p.Id = appId;
                p.Name = menu;
                config.Items[1].Permissions.Add(p);
            }
            PluginMenu entity = new PluginMenu();
            entity.Name = menu;
            entity.PermissionFlag = appId;
            entity.Url = url;
            config.Items[1].ChildMenus.Add(entity);
            // Both changes are saved together, in one save call.
            ConfigManager.SaveConfig(config);
        }
    }
}

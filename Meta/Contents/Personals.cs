/*
 * Keeps per-user shortcut menus, cached in MCache under "ShortcutMenu-{userId}". The parameterless
 * calls act for the signed-in user. Set drops that user's cache entry and writes the new link
 * through the data provider, so a later GetUserMenus reloads the list.
 */
using System.Collections.Generic;
using Meta.Passport;
using Meta.Data;
namespace Meta.Contents
{
    /// <summary>
    /// 个性设置
    /// </summary>
    public class Personals
    {
        /// <summary>
        /// 添加快捷直接访问链接
        /// </summary>
        /// <param name="name">显示名称</param>
        /// <param name="url">访问链接</param>
        public static void Set(string name, string url)
        {
            int userId = Authentication.User.UserId;
            // Removing the cached list means the next GetUserMenus for this user reads fresh data
            // rather than the list without the new link.
            MCache.Remove(string.Format("ShortcutMenu-{0}", userId));
            ContentDataProvider.Instance().SetUserMenu(userId, name, url);
        }
        /// <summary>
        /// 获取自己的菜单
        /// </summary>
        /// <returns></returns>
        public static List<ShortcutMenu> GetUserMenus()
        {
            return GetUserMenus(Authentication.User.UserId);
        }
        /// <summary>
        /// 获取用户的直接访问菜单
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static List<ShortcutMenu> GetUserMenus(int userId)
        {
            string key = string.Format("ShortcutMenu-{0}", userId);
            List<ShortcutMenu> menus = MCache.Get(key) as List<ShortcutMenu>;
            if (menus == null)
            {
                // On a miss the provider's list is stored under the same key and returned on later
                // calls.
                menus = ContentDataProvider.Instance().GetUserMenus(userId);
                MCache.Insert(key, menus);
            }
            return menus;
        }
    }
}

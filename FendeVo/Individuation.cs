/*
 * Manages per-user shortcut menus. Each user's list is loaded once from the data provider and
 * cached under "ShortcutMenu-{userId}", and lookups by id scan that cached list. Any create,
 * update or delete clears that user's entry before writing, so the next read reloads it. Overloads
 * without a user id use the current context's user.
 */
#region Using
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web.Caching;
using FendeVo.Configuration;
using Meta.Web;
using Meta;
using Meta.Web.Common;
using ShortcutMenu = Meta.Contents.ShortcutMenu;
#endregion

namespace FendeVo
{
    public class Individuation
    {
        /// <summary>
        /// BO operation
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="action"></param>
        public static void ShortcutMenuCUD(ShortcutMenu menu, ObjectAction action)
        {
            // This concatenated key matches the formatted key in GetUserMenus; user 42 gives
            // "ShortcutMenu-42".
            MCache.Remove("ShortcutMenu-" + menu.UserId);
            CMSDataProvider.Instance().ShortcutMenuCUD(menu, action);
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <param name="id">The id.</param>
        public static ShortcutMenu Get(int id)
        {
            return Get(MContext.Current.User.UserId, id);
        }
        /// <summary>
        /// Gets the specified id.
        /// </summary>
        /// <param name="userId">The user id.</param>
        /// <param name="id">The id.</param>
        public static ShortcutMenu Get(int userId, int id)
        {
            // A linear scan returns the first menu whose Id matches, or null when none does.
            List<ShortcutMenu> list = GetUserMenus(userId);
            foreach (ShortcutMenu m in list)
            {
                if (m.Id == id)
                {
                    return m;
                }
            }
            return null;

        }
        public static List<ShortcutMenu> GetUserMenus()
        {
            return GetUserMenus(MContext.Current.User.UserId);
        }
        public static List<ShortcutMenu> GetUserMenus(int userId)
        {
            string key = string.Format("ShortcutMenu-{0}", userId);

            List<ShortcutMenu> item = MCache.Get(key) as List<ShortcutMenu>;

            if (item == null)
            {
                item = CMSDataProvider.Instance().GetUserMenus(userId);
                MCache.Insert(key, item);

            }
            return item;
        }
    }  
}

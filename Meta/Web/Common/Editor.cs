/*
 * Runs the add/edit form for the entity that the "code" query value names, using its Entity entry
 * to pick the form control and the object type. CreateObject runs first: it checks Modify or Add
 * permission, loads the object by "id" or creates a new one, and sets the redirect and site-map
 * caption. Update then saves, using the editMode that CreateObject left behind.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Common
{
    public class Editor : ObjectEditorControl
    {
        string typeCode;
        int id;
        bool editMode = false;

        private Entity entity;

        public Editor()
        {
            typeCode = MContext.Current.QueryString["code"];
            entity = EntityConfig.GetConfig.FindNode(typeCode);

            FileUrl = entity.Control;
        }

        protected override object CreateObject()
        {
            editMode = false;

            object obj = null;

            id = MContext.Current.GetIntFromQueryString("id");

            // An id of -1 from the query string means a new object; any other id is loaded and
            // must exist.
            if (id != -1)
            {
                Meta.Passport.Permissions.AccessCheck(EntityConfig.GetConfig.FindNode(typeCode).PermissionId, Security.PermissionAccess.Modify);

                editMode = true;

                obj = ObjectManager.GetObj(id, typeCode);

                if (obj == null)
                {
                    throw new Exception("未找到数据");
                }
            }
            else
            {
                Meta.Passport.Permissions.AccessCheck(EntityConfig.GetConfig.FindNode(typeCode).PermissionId, Security.PermissionAccess.Add);

                Type type = entity.GetAssemblyType();
                // Creates the object by type name from the assembly that holds the configured
                // type, so that type needs a public parameterless constructor.
                obj = type.Assembly.CreateInstance(type.FullName);
            }

            string ret = MContext.Current.QueryString["ret"];

            // A ret value is used only when IsLocalUrl accepts it; otherwise the form returns to
            // the admin list for this entity code.
            if (!string.IsNullOrEmpty(ret) && IsLocalUrl(ret))
            {
                RedirectUrl = ret;
            }
            else
            {
                RedirectUrl = "~/admin/list.aspx?code=" + typeCode;
            }           

            if (id != -1)
            {
                SiteMap.AddNode("修改" + entity.Name);
            }
            else
            {
                SiteMap.AddNode("新建" + entity.Name);
            }

            return obj;
        }

        private static bool IsLocalUrl(string url)
        {
            foreach (char c in url)
            {
                if (char.IsControl(c))
                {
                    return false;
                }
            }
            if (url.StartsWith("~/"))
            {
                url = url.Substring(1);
            }
            if (url.StartsWith("//") || url.StartsWith("/\\") || url.StartsWith("\\"))
            {
                return false;
            }
            int end = url.IndexOfAny(new char[] { '/', '?', '#' });
            string head = end < 0 ? url : url.Substring(0, end);
            return head.IndexOf(':') < 0;
        }

        protected override void Update(object data)
        {
            IEdit edit = data as IEdit;
            // An IEdit object that returns true has saved itself; false, or an object that is not
            // IEdit, goes through ObjectManager.CUD.
            if (edit != null && edit.Update(this.editMode))
            {
                return;
            }
            else
            {        
                ObjectManager.CUD(data, typeCode, editMode ? ObjectAction.Update : ObjectAction.Create);
            }
        }
    }
}

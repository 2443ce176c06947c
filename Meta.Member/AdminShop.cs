/*
 * Serves shop content to the admin side: GetObj returns whatever Accessor.GetContent yields for
 * the "shop" entity code and the given id.
 */
using System.Web;
using System.Web.UI.WebControls;
using Meta.Member;
using Meta.Passport;
using Meta.Contents;
using Meta.Web.UI;

namespace Meta.Member
{
    public class AdminShop : IAdminObject
    {

        #region IAdmin 成员

        public object GetObj(int id)
        {
            return Accessor.GetContent("shop", id);
        }

        #endregion
    }
}

/*
 * Static helpers that pass a Picture to the shared content store with a create, update or delete
 * action.
 */
using System;
using Meta.Web;
using Meta;
using Meta.Web.Common;

namespace FendeVo.Pictures
{
    /// <summary>
    /// PictureAccess 的摘要说明
    /// </summary>
    public class PictureAccess
    {
         #region Action

        public static int Create(
            Picture picture)
        {
            // Only Create returns the store's integer result; Update and Delete discard it.
            return Contents.Access(picture,ObjectAction.Create);
        }

        public static void Update(
            Picture picture)
        {
            Contents.Access(picture,ObjectAction.Update);
        }

        public static void Delete(
            Picture picture)
        {
            Contents.Access(picture,ObjectAction.Delete);
        }
        #endregion
    }
}

/*
 * Static entry points for consignee data that only forward to the ProductManager instance. They
 * fetch one consignee by id, list the consignees of a user, and apply an ObjectAction to one
 * consignee. Callers never need an instance of this class.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Meta.Web;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
namespace FendeVo.Products
{
    /// <summary>
    /// 收货人管理类
    /// </summary>	
    public class Consignees
    {
        /// <summary>
        /// 获取收货人
        /// </summary>
        /// <param name="consId">收货人Id</param>
        /// <returns></returns>
        public static Consignee GetConsignee(int consId)
        {
            return ProductManager.Instance().GetConsignee(consId);
            
        }
        /// <summary>
        /// 获取收货人列表
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns></returns>
        public static List<Consignee> GetConsignees(int userId)
        {
            return ProductManager.Instance().GetConsignees(userId);
        }
        /// <summary>
        /// 维护收货人信息
        /// </summary>
        /// <param name="cons">收货人</param>
        /// <param name="action">操作名称</param>
        public static void Access(Consignee cons, ObjectAction action)
        {
            // The action value alone decides what ConsigneeAccess does with the record; this
            // method adds no checks of its own.
            ProductManager.Instance().ConsigneeAccess(cons, action);
        }
    }
}

/*
 * Static entry points for orders, forwarding to ProductManager. GetOrder caches each order in the
 * current request's item bag under "order-{id}", so repeated lookups in one request reach the
 * store once. Access clears that entry before writing, so a later GetOrder in the same request
 * reloads the saved data. The GetOrders overloads page through orders, filling omitted filters
 * with OrderState.None, user -1 and DateTime.MinValue.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Common;
namespace FendeVo.Products
{
    public class Orders
    {
        /// <summary>
        /// Per-request storage, so cached orders never outlive the current request.
        /// </summary>
        static IDictionary Context
        {
            get {
                return MContext.Current.Items;
            }
        }
        static public int Access(Order order, ObjectAction action)
        {
            string key = string.Format("order-{0}",order.OrderId);
            // Cleared before the write, so a stale cached copy is never returned after an update.
            Context[key] = null;
            return ProductManager.Instance().OrderAccess(order,action);
        }
        static public Order GetOrder(int orderId)
        {
            string key = string.Format("order-{0}", orderId);
            Order order = Context[key] as Order;
            // A null result is stored as null, so a missing order is looked up again on each call.
            if (order == null)
            {
                order = ProductManager.Instance().GetOrder(orderId);
                Context[key] = order;
            }
            return order;
        }
        static public int GetOrderToatl(OrderState state)
        {
            return ProductManager.Instance().GetOrderToatl(state);
        }
        static public void ChanageState(int orderId, OrderState state)
        {
            ProductManager.Instance().ChanageState(orderId, state);
        }
        /// <summary>
        /// True only when every order line under the number is Success. A number with no lines also
        /// yields true.
        /// </summary>
        static public bool StateSuccess(string number)
        {
            List<Order> orders = GetOrders(number);
            foreach (Order order in orders)
            {
                if (order.State != OrderState.Success)
                {
                    return false;
                }
            }
            return true;
        }
        static public List<Order> GetOrders(string number)
        {
            return ProductManager.Instance().GetOrders(number);
        }

        static public ObjectSet GetOrders(OrderState state, int userId, int pageIndex, int pageSize)
        {
            return ProductManager.Instance().GetOrders(state, userId,DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize);
        }
        static public ObjectSet GetOrders(OrderState state, int userId, DateTime sd, DateTime ed,int pageIndex, int pageSize)
        {
            return ProductManager.Instance().GetOrders(state, userId, sd, ed, pageIndex, pageSize);
        }
        static public ObjectSet GetOrders(int userId, int pageIndex, int pageSize)
        {
            // OrderState.None and the MinValue dates are passed for the filters this overload
            // leaves out.
            return ProductManager.Instance().GetOrders(OrderState.None, userId,DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize);
        }
        static public ObjectSet GetOrders(int pageIndex, int pageSize)
        {
            // User -1 is passed with the other defaults for a listing not limited to one user.
            return ProductManager.Instance().GetOrders(OrderState.None, -1, DateTime.MinValue, DateTime.MinValue, pageIndex, pageSize);
        }
    }
}

/*
 * PayLog stores payment records for orders through DataHelper, using EntityCode as the entity key
 * for every call. Log keeps one record per order: it updates the first existing record's Paid flag
 * or adds a new one. PayNotify sets the flag on a record found by its own id, and GetLogs finds
 * records by order id.
 */
using System.Collections.Generic;
using Meta.Data;


namespace Meta.Contents
{
    public class PayLog
    {
        /// <summary>
        /// This static value names the entity for every DataHelper call in this class.
        /// </summary>
        public static string EntityCode = "plog";
        private int id;
        private int orderId;
        private decimal amount;
        private int paytype;
        private bool paid;
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public int OrderId
        {
            get
            {
                return orderId;
            }
            set
            {
                orderId = value;
            }
        }

        public int PayType
        {
            get
            {
                return paytype;
            }
            set
            {
                paytype = value;
            }
        }

        public decimal Amount
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
            }
        }
        public bool Paid
        {
            get
            {
                return paid;
            }
            set
            {
                paid = value;
            }
        }
        /// <summary>
        /// 记录支付请求
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="type"></param>
        /// <param name="am"></param>
        /// <param name="p">是否立刻付款</param>
        /// <returns></returns>
        public static int Log(int orderId,int type,decimal am,bool p)
        {
           // Log looks up the order's existing records first to decide between updating and
           // adding.
           List<object> logs=GetLogs(orderId);
           // Only the first record counts. A null or empty list means a new record is added.
           PayLog l=(logs!=null&&logs.Count>0)?logs[0] as PayLog:null;
           if(l!=null){
              // On an existing record only Paid changes; the type and amount passed in this call
              // are ignored. The existing Id is returned.
              l.Paid=p;
              DataHelper.Access(EntityCode,l,ActionType.Update);
              return l.Id;
           }
           l=new PayLog();
           l.OrderId=orderId;
           l.PayType=type;
           l.Amount=am;
           l.Paid=p;
           // A new record's result is whatever DataHelper.Access returns for the Add.
           return DataHelper.Access(EntityCode,l,ActionType.Add);
        }
        /// <summary>
        /// 支付通知
        /// </summary>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public static void PayNotify(int id, bool p)
        {
            // The record is loaded by its own Id, not by order id, and only its Paid flag is
            // overwritten.
            PayLog l = DataHelper.Get(EntityCode, id) as PayLog;
                l.Paid = p;
                DataHelper.Access(EntityCode, l, ActionType.Update);
        }
        /// <summary>
        /// 根据支付订单Id取支付记录列表
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public static List<object> GetLogs(int orderId)
        {
            // Filters the entity by its "orderid" parameter and returns the raw object list of the
            // result set.
            Query q = new Query(EntityCode);
            q.AddParam("orderid", orderId);
             ObjectSet ob = DataHelper.GetList(q);
             return ob.List;
        }
    }
}

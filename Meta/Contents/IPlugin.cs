using System.Collections.Specialized;

namespace Meta.Contents {
    /// <summary>
    /// Invalid means the returned data failed checking, so it says nothing about whether payment
    /// went through.
    /// </summary>
    public enum PaymentReturn
    {
        /// <summary>
        /// 支付接口返回数据验证失败，此次状态信息无效。
        /// </summary>
        Invalid,
        /// <summary>
        /// 支付成功
        /// </summary>
        Success,
        /// <summary>
        /// 支付失败
        /// </summary>
        Error,
    }

    /// <summary>
    /// 支付平台接口
    /// 实现了订单支付支持多种支付方式，如余额支付，第三方在线支付（支付宝，财付通...）
    /// </summary>
    public interface IPaycall
    {
        /// <summary>
        /// 是否完成订单
        /// </summary>
        bool ValiDate(System.Web.HttpContext context, out string errMsg, out PayParams tradeParams);

        /// <summary>
        /// 页面返回通知
        /// </summary>
        /// <param name="tradeArgs">交易参数</param>
        /// <param name="status">0失败,1成功</param>
        void ReturnCall(NameValueCollection tradeArgs, string payType, string outtradeno, string tradeno, int status);

        /// <summary>
        /// 订单处理回调通知
        /// </summary>
        void NotifyCall(string tradeno, int status);
    }

    /// <summary>
    /// PayReturn handles the browser coming back, and PayNotify handles the server-side notice from
    /// the payment platform.
    /// </summary>
    public interface IPayment
    {

        IConfig GetConfig { get; }

        void Pay(PayParams tradeParams);     

        void PayReturn(System.Web.HttpContext context);

        void PayNotify(System.Web.HttpContext context);
    }

}

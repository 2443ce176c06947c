/*
 * Produces a one-line HTML summary of order counts per state for a statistics panel, with a fixed
 * title. Each count is a separate GetOrderToatl call, so one call of HtmlText makes seven queries.
 */
using Meta.Web;
using Meta;
using FendeVo.Products;

namespace FendeVo.Products{
	public class OrderStatistic : Meta.Contents.IStatistic {

		/// <summary>
		/// HTML格式统计内容
		/// </summary>
		/// <returns></returns>
		public string HtmlText() {
			// None is -1, which GetOrderToatl treats as the count of all orders, so this first
			// figure is the grand total.
			string html = "订单:" + Orders.GetOrderToatl(OrderState.None) + "&nbsp;&nbsp;";

			// Each figure is followed by two non-breaking spaces so the counts stay apart on one
			// line.
			return html + "待处理:" + Orders.GetOrderToatl(OrderState.Verifying) + "&nbsp;&nbsp;" +
				"配送中:" + Orders.GetOrderToatl(OrderState.Dispatching) + "&nbsp;&nbsp;" +
				"已收货:" + Orders.GetOrderToatl(OrderState.Received) + "&nbsp;&nbsp;" +
				"成功:" + Orders.GetOrderToatl(OrderState.Success) + "&nbsp;&nbsp;" +
				"终止:" + Orders.GetOrderToatl(OrderState.Termination) + "&nbsp;&nbsp;" +
				"费弃:" + Orders.GetOrderToatl(OrderState.Bad) + "&nbsp;&nbsp;";
		}

		/// <summary>
		/// 统计标题
		/// </summary>
		/// <returns></returns>
		public string Title() {
			return "订单";
		}
	}
}

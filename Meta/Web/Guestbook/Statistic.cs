/*
 * Gives the guestbook's title and an HTML summary line of its total and pending message counts for
 * a statistics display.
 */
using FendeVo;
using Meta.Web.Common;
using IStatistic = Meta.Contents.IStatistic;

namespace Meta.Web.Guestbook 
{ 
	public class Statistic:IStatistic
	{
		#region IStatistic 成员

		/// <summary>
		/// 输出Html文本
		/// </summary>
		public string HtmlText()
		{
			// Index 0 is shown as the total and index 1 as the pending count.
			int[] stats = GuestbookAccess.Instance().GetCount();
	
			string txt = "合计:" + stats[0] + "&nbsp;&nbsp;";
			txt += "待处理:" + stats[1] + "&nbsp;&nbsp;";

			return txt;
		}

		/// <summary>
		/// 输出标题
		/// </summary>
		public string Title()
		{
			return "留言";
		}

		#endregion
	}
}

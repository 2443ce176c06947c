using Meta.Web.Common;

namespace Meta.Web.Notices
{
    /// <summary>
    /// INoticeDataProvider 的摘要说明
    /// </summary>
    public interface INoticeDataProvider
    {
        /// <summary>
        /// 访问对象
        /// </summary>
        /// <param name="notice"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        int Access(Notice notice, ObjectAction action);
        /// <summary>
        /// 获取一个页面详细信息
        /// </summary>
        /// <param name="noticeId"></param>
        /// <returns></returns>
        Notice GetNotice(int noticeId, bool updateTotalView);
        /// <summary>
        /// 获取一个类型的所有页面
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        ObjectSet GetNotices(int state,bool onlyeffective, int pageIndex, int pageSize);

        /// <summary>
        /// Sets one named property. NoticeList passes "State" with an ApproveState value, on a
        /// notice that carries only NoticeId.
        /// </summary>
        int PropertyOperate(Notice notice, string property, object value);
    }
}

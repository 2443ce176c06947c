/*
 * Static facade over ApprovalflowDataProvider for approval paths, the approval instance of each
 * content item and its approval records. Most methods pass straight through; CreateAppflowInstance
 * is the step that puts submitted content into its channel's approval path, starting at the path's
 * first role.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta.Passport;

namespace Meta.Contents
{
    /// <summary>
    /// 审批流程: 审批路径、内容的审批实例和审批记录
    /// </summary>
    public static class Approvals
    {
        /// <summary>
        /// 获取一个审批路径
        /// </summary>
        public static Appflow GetAppflow(int id)
        {
            return ApprovalflowDataProvider.Instance().GetAppflow(id);
        }

        /// <summary>
        /// 所有审批路径
        /// </summary>
        public static List<Appflow> GetAppflows()
        {
            return ApprovalflowDataProvider.Instance().GetAppflows();
        }

        /// <summary>
        /// 添加、更新或删除审批路径
        /// </summary>
        public static void UpdateAppflow(Appflow flow, ActionType action)
        {
            ApprovalflowDataProvider.Instance().UpdateAppflow(flow, action);
        }

        /// <summary>
        /// 内容的审批记录
        /// </summary>
        public static List<AppflowData> GetAppflowData(Guid contentId)
        {
            return ApprovalflowDataProvider.Instance().GetAppflowData(contentId);
        }

        /// <summary>
        /// 内容的审批实例, 没有时为null
        /// </summary>
        public static AppflowInstance GetAppflowInstance(Guid contentId)
        {
            return ApprovalflowDataProvider.Instance().GetAppflowInstance(contentId);
        }

        /// <summary>
        /// 内容是否在审批流程中
        /// </summary>
        public static bool InAppflow(Guid contentId)
        {
            // Content counts as in a flow exactly when an instance exists for it.
            return GetAppflowInstance(contentId) != null;
        }

        /// <summary>
        /// 当前用户的角色待审批的实例
        /// </summary>
        public static ObjectSet GetAppflowInfoByUserId(int pageSize, int pageIndex)
        {
            // Uses the current user's id with no extra filter.
            return ApprovalflowDataProvider.Instance().GetAppflowInfoByUserId(Users.CurrentUser.UserId, null, pageSize, pageIndex);
        }

        /// <summary>
        /// 等待审核的内容, 其栏目设有审批路径(Approval为路径id)且尚不在流程中时, 从路径的第一个角色开始审批
        /// </summary>
        public static void CreateAppflowInstance(Content content)
        {
            Channel channel = content.Channel;
            // Content that is not waiting for approval, has no channel, or whose channel's
            // Approval is 0 or less is left alone.
            if (content.State != ApproveState.WaitForApprove || channel == null || channel.Approval <= 0)
                return;
            Appflow flow = GetAppflow(channel.Approval);
            // A missing path, a negative start role, or content already in a flow stops here, so a
            // second call never creates a second instance.
            if (flow == null || flow.StartRole() < 0 || InAppflow(content.ContentId))
                return;
            ApprovalflowDataProvider.Instance().UpdateAppflowInstance(AppflowInstance.Create(content), ActionType.Add);
        }
    }
}

/*
 * Wraps the content data provider to set, look up and refresh timed states on content items, and
 * removes a state record through the generic data helper. ChangeState fetches the states that are
 * due and undoes the effect of each one. A state of type 0 resets the item's SortOrder to 0. Any
 * other type removes the recommendation named by the type number.
 */
using Meta.Data;
using System.Collections.Generic;

namespace Meta.Contents
{
    /// <summary>
    /// 内容状态管理
    /// </summary>
    public static class ContentStateManager
    {
        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="stateType"></param>
        /// <param name="hours"></param>
        /// <param name="reset"></param>
        public static void Set(Content ct, int stateType, int hours, bool reset)
        {
            // Hours and reset are forwarded unchanged; how they combine is decided inside the data
            // provider singleton.
            ContentDataProvider.Instance().SetContentState(ct, stateType, hours,reset);
        }

        public static void Remove(ContentState state)
        {
            // Removal goes through the generic DataHelper access path rather than the content data
            // provider.
            DataHelper.Access(state, ActionType.Remove);
        }

        /// <summary>
        /// 查询内容的状态
        /// </summary>
        /// <param name="ct">内容</param>
        /// <param name="stateType">状态类型</param>
        /// <returns></returns>
        public static ContentState GetState(Content ct, int stateType)
        {
            return ContentDataProvider.Instance().GetContentState(ct, stateType);
        }

        /// <summary>
        /// 刷新状态列表
        /// </summary>
        public static void Refresh()
        {
            ContentDataProvider.Instance().RefreshContentState();
        }


        /// <summary>
        /// 更改状态
        /// </summary>
        /// <returns></returns>
        public static bool ChangeState()
        {
            try
            {
                List<ContentState> dueStates = ContentDataProvider.Instance().GetDueState();
                foreach (ContentState state in dueStates)
                {
                    // For example, a due state with type 0 on content 15 writes SortOrder = 0 for
                    // that item.
                    if (state.StateType == 0)
                    {
                        Accessor.PropertiesUpdate(state.ContentType, state.ContentId, new string[] { "SortOrder" }, new object[] { 0 });

                    }
                    else
                    {
                        // A state type of 3 becomes the string "3", which names the single
                        // recommendation removed.
                        Accessor.RemoveRecommends(state.ContentType, state.ContentId, new string[] { state.StateType.ToString() });
                    }

                }
                return true;
            }
            catch
            {
                // An exception stops the loop at that state, so states already handled stay
                // changed and the caller only sees false.
                return false;
            }

        }

    }

}

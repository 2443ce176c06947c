/*
 * Two vote modes, stored as 0 for Radio and 1 for Check.
 */
using System.Data.Common;
using Meta.Data;
using Meta.Contents;

namespace Meta.Plugin
{
    /// <summary>
    /// 投票方式
    /// </summary>
    public enum VoteMode
    {
        Radio = 0,
        Check = 1,
    }
}

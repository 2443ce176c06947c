/*
 * Holds one score-change log entry: the user, a name, the ScoreAction kind, a decimal amount and a
 * comment. Scores.Record passes it to the provider, and Scores.GetScoreRecords reads entries back
 * filtered by user, action and date range.
 */
using Meta.Contents;
using System;
using System.Web;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web;

namespace Meta.UC
{
    /// <summary>
    /// 积分记录
    /// </summary>
    public class ScoreRecord
    {
        /// <summary>
        /// Defaults to the local time when the object was constructed, and it can be overwritten
        /// before recording.
        /// </summary>
        private DateTime recordDate = DateTime.Now;
        private int userId;
        private string name;
        private ScoreAction action;
        private decimal val;
        private string comment;

        public int UserId
        {
            set { userId = value; }
            get { return userId; }
        }

        public DateTime RecordDate
        {
            set { recordDate = value; }
            get { return recordDate; }
        }

        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        public ScoreAction ScoreAction
        {
            set { action = value; }
            get { return action; }
        }

        public decimal ScoreValue
        {
            set { val = value; }
            get { return val; }
        }

        public string Comment
        {
            set { comment = value; }
            get { return comment; }
        }
    }
}

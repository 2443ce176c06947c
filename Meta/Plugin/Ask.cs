/*
 * Models a question with a reward, a status and a pointer to its best answer. Its child contents
 * are treated as answers and sorted once, on first use, into the best answer and the other
 * answers. Best, Other and BestTitle all read that cached split.
 */
using System.Collections.Generic;
using Meta.Contents;

namespace Meta.Plugin
{
    public class Ask:Attach
    {
        #region 属性

        /// <summary>
        /// 悬赏分，首先由提问者扣除
        /// </summary>
        public int Reward{
            get { return this.reward; }
            set { this.reward = value; }
        }

        /// <summary>
        /// 状态。0、未解决；1、已解决
        /// </summary>
        public int Status { get { return status; } set { status = value; } }
        /// <summary>
        /// 最佳答案ID
        /// </summary>
        public int AnswerId { get { return answerId; } set { answerId = value; } }
        /// <summary>
        /// 问题内容
        /// </summary>
        public string Body { get { return body; } set { body = value; } }
        /// <summary>
        /// 问题分类
        /// </summary>
        public int SortId { get { return sortId; } set { sortId = value; } }
        /// <summary>
        /// Returns null when no child's Id equals AnswerId, for example while AnswerId is still 0
        /// on an unsolved question.
        /// </summary>
        public Answer Best
        {
            get { 
                LoadAnswer();
                return best;
            }
        }
        public List<Answer> Other
        {
            get { 
                LoadAnswer();
                return answers;
            }
        }
        /// <summary>
        /// 最佳答案标题
        /// </summary>
        public string BestTitle
        {
            get
            {
                if (Best != null)
                    return Best.Subject;
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Runs once per instance. Every child is cast to Answer, then put into best if its Id
        /// matches answerId and into answers otherwise.
        /// </summary>
        protected void LoadAnswer()
        {
            if (!loaded)
            {
                answers = new List<Answer>();
                foreach (Answer answer in Childs)
                {
                    if (answer.Id == answerId)
                        best = answer;
                    else
                        answers.Add(answer);
                }
                // After this, changes to AnswerId or Childs do not change Best or Other on the
                // same instance.
                loaded = true;
            }
        }

        public override bool AllowExtend { get { return false; } }

        public override string ContentType
        {
            get { return "ask"; }
        }

        private int status;
        private int answerId;
        private string body;
        private int sortId;
        private Answer best;
        private List<Answer> answers;
        private bool loaded;
        /// <summary>
        /// Starts at -1 rather than 0 until a reward is assigned.
        /// </summary>
        private int reward=-1;
    }
}

/*
 * Vote content. Options is a '|' list of labels, and Results holds per-option counts separated by
 * '|' or ','. Option and Result parse these strings on first read and keep the arrays, so
 * assigning Options or Results afterwards does not change them. Voting increments the array and
 * writes Results back, and Items builds display rows with percentages of VoteCount. Enabled
 * compares EndDate with the current time. Collect is a serializable holder of plain settings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Meta.Generating;
using System.Web.UI;
using Meta.Generating.Tags;

namespace Meta.Plugin
{
    public class Vote : Meta.Contents.Content
    {
        public static string EntityCode = "vote";

        string options = "", results = "";

        /// <summary>
        /// Defaults to one month after the instance is created.
        /// </summary>
        DateTime enddate = DateTime.Now.AddMonths(1);

        VoteMode mode;
        int totalVote;

        int[] result;
        string[] option;

        public string Options
        {
            get { return options; }
            set { options = value; }
        }

        public string Results
        {
            get { return results; }
            set { results = value; }
        }

        public DateTime EndDate
        {
            get { return enddate; }
            set { enddate = value; }
        }

        public VoteMode Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public int TotalVote
        {
            get { return totalVote; }
            set { totalVote = value; }
        }

        /// <summary>
        /// The returned array always has one slot per option, so extra numbers are dropped and
        /// missing ones are 0: options "a|b|c" with results "4,1" give [4, 1, 0]. An empty Options
        /// string still counts as one option.
        /// </summary>
        private int[] ToIntArray(string str)
        {
            string[] r = str.Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);
            int[] re = new int[Option.Length];

            for (int i = 0; i < r.Length && i < re.Length; i++)
            {
                re[i] = TypeParse.ToInt(r[i], 0);
            }

            for (int i = r.Length; i < re.Length; i++)
            {
                re[i] = 0;
            }

            return re;
        }

        /// <summary>0本次无投票
        /// 
        /// </summary>
        /// <param name="bstr"></param>
        public void Voting(string bstr)
        {
            // Each character lines up with an option by position, and '1' marks a vote: "101" over
            // three options adds one to the first and third. Characters past the option count are
            // ignored.
            for (int i = 0; i < bstr.Length; i++)
            {
                if (i < Result.Length && bstr[i] == '1')
                {
                    Result[i]++;
                }

            }

            // Results is rewritten from the array with '|', keeping the string and the array in
            // step.
            results = StringHelper.Join("|", Result);

        }
        public void Voting(int[] indexs)
        {
            // Indexes start at 0, and any index at or beyond the option count is skipped.
            for (int i = 0; i < indexs.Length; i++)
            {
                int index = indexs[i];
                if (index < Result.Length)
                {

                    Result[index]++;
                }

            }

            results = StringHelper.Join("|", Result);
        }

        /// <summary>
        /// 查看投票是否已过期
        /// </summary>
        public bool Enabled
        {
            get
            {
                // Open only while EndDate is strictly later than now.
                return EndDate > DateTime.Now;
            }
        }

        /// <summary>
        /// Returns value while the vote is open and value2 after it has ended.
        /// </summary>
        public string End(string value, string value2)
        {
            if (!Enabled)
            { return value2; }
            else
                return value;
        }

        public string DateView(string format, string end)
        {
            if (!Enabled)
            {
                return end;
            }
            return EndDate.ToString(format);
        }

        public int[] Result
        {
            get
            {
                if (result == null)
                {
                    result = ToIntArray(results);
                }
                return result;
            }
        }

        public List<Item> Items
        {
            get
            {
                // The total is computed once, before the loop, and passed to every Item.
                int snum = VoteCount;
                List<Item> items = new List<Item>();
                for (int i = 0; i < Option.Length; i++)
                {
                    // The display index passed to Item counts from 1.
                    items.Add(new Item(Input, Option[i], Result[i], snum, i + 1));
                }
                return items;
            }
        }

        /// <summary>
        /// 分离投票选项
        /// </summary>
        public string[] Option
        {
            get
            {
                if (option == null)
                {
                    // "Yes|No" gives ["Yes", "No"].
                    option = Options.Split('|');
                }
                return option;
            }
        }

        public int VoteCount
        {
            get
            {
                int sum = 0;
                for (int i = 0; i < Result.Length; i++)
                {
                    sum += Result[i];
                }
                return sum;
            }
        }

        /// <summary>
        /// 得到投票项的类型
        /// </summary>
        public string Input
        {
            get
            {
                // Check mode renders checkboxes, and every other mode renders radio buttons.
                if (Mode == VoteMode.Check)
                    return "checkbox";
                return "radio";
            }
        }

        /// <summary>
        /// 投票项
        /// </summary>
        public class Item
        {
            int index;
            string title;
            string input;
            int percent;
            int poll;

            /// <summary>
            /// 投票项标题
            /// </summary>
            public string Title
            {
                get { return title; }
            }

            /// <summary>
            /// 投票框架
            /// </summary>
            public string Input
            {
                get { return input; }
            }

            /// <summary>
            /// 投票占比
            /// </summary>
            public int Per
            {
                get { return percent; }
            }

            /// <summary>
            /// 投票数
            /// </summary>
            public int Poll
            {
                get { return poll; }
            }

            /// <summary>
            /// 投票标号
            /// </summary>
            public int Index
            {
                get { return index; }
            }




            /// <summary>构造一条投票
            /// 
            /// </summary>
            /// <param name="itype">选择框样式</param>
            /// <param name="tit">选项标题</param>
            /// <param name="po">所投票数</param>
            /// <param name="total">总票数</param>
            /// <param name="idx">序号</param>
            public Item(string itype, string tit, int po, int total, int idx)
            {
                title = tit;
                poll = po;
                // Integer division truncates, so 1 vote out of 3 gives 33, and the percentages can
                // sum to less than 100. A total below 1 gives 0, which avoids dividing by zero.
                percent = total < 1 ? 0 : (po * 100) / total;

                input = itype;

                index = idx;
            }
        }

        #region WebForm

        public override bool AllowExtend
        {
            get { return true; }
        }

        public override string ContentType
        {
            get { return "vote"; }
        }

        #endregion
    }


    /// <summary>
    /// ContentType selects the kind of content produced: 1 article, 2 resource, 3 picture set;
    /// other values are free-form.
    /// </summary>
    [Serializable]
    public class Collect
    {
        string name;

        string listing;

        string pattern;

        string contentpatterns;

        string fields;

        string clear;

        string source;

        int replace = 0;

        int contentType = 0;

        string comment;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Listing
        {
            get { return listing; }
            set { listing = value; }
        }

        public string Pattern
        {
            get { return pattern; }
            set { pattern = value; }
        }

        public string ContentPatterns
        {
            get { return contentpatterns; }
            set { contentpatterns = value; }
        }

        public string Fields
        {
            get { return fields; }
            set { fields = value; }
        }

        public string Clear
        {
            get { return clear; }
            set { clear = value; }
        }
        
        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        public int ReplaceType
        {
            get { return replace; }
            set { replace = value; }
        }

        /// <summary>
        /// 1为文章，2为资源，3为图片集。其他为随意类型
        /// </summary>
        public int ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
    }
}

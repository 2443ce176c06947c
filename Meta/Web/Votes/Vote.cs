/*
 * Holds one poll whose options and per-option vote counts are each kept twice: as '|'-joined
 * strings (Content, Result) and as arrays (Contents, Results). Each array is built from its string
 * on first read and then cached, and assigning an array also rewrites its string. Assigning
 * Content or Result afterwards leaves an already cached array as it was, so set the strings before
 * either array is read. TotalVote adds up Results.
 */
using System;

using Meta.Portal;

namespace Meta.Web.Votes
{
    public class Vote
    {
        private int voteid;//vote identifier
        private string title;//vote subject
        private string content;//vote contents
        private string result;//vote result
        private DateTime begindate;//start date

        private DateTime enddate;//end date

        private DateTime createdate;//creation date

        private int state;//state

        private VoteMode mode;//mode

        private int[] results;
        private string[] contents;

        public int VoteId  //VoteId
        {
            get { return voteid; }
            set { voteid = value; }
        }
        public string Title  //标题
        {
            get { return title; }
            set { title = value; }
        }
        public string Content//内容
        {
            get { return content; }
            set { content = value; }
        }

        public string Result//结果
        {
            get { return result; }
            set { result = value; }
        }
        public DateTime BeginDate  //开始时间
        {
            get { return begindate; }
            set { begindate = value; }

        }
        public DateTime EndDate  //结束时间
        {
            get { return enddate; }
            set { enddate = value; }
        }
        public DateTime CreateDate  //创建时间
        {
            get { return createdate; }
            set { createdate = value; }
        }
        public int State  //发布状态=0等待审核=1通过=2不通过
        {
            get { return state; }
            set { state = value; }
        }        
        public VoteMode Mode//投票方式
        {
            get { return mode; }
            set { mode = value; }
        }        
        //投票结果
        public int[] Results
        {
            get {
                // Built once and sized by Contents, not by Result, so Contents is parsed first.
                // Missing or non-numeric entries count as 0 and surplus entries are dropped: with
                // Content "A|B|C" and Result "4|x", Results is [4, 0, 0]. A null Result or Content
                // throws here.
                if (results == null)
                {
                    string [] r = this.Result.Split('|');
                    int[] re = new int[this.Contents.Length];
                    for (int i = 0; i < re.Length; i++)
                    {                       
                            if (r.Length > i)
                            {                               
                                    try
                                    {
                                        re[i] = int.Parse(r[i]);
                                    }
                                    catch
                                    {
                                        re[i] = 0;
                                    }                              
                            }
                            else
                            {
                                re[i] = 0;
                            }
                    }
                    this.results = re;
                }
                return this.results; 
            }
            set {
                // A null array is ignored. Otherwise both the cache and Result change, so [3, 5]
                // stores "3|5".
                if (value == null) return;
                this.results = value;
                string[] rs = new string[value.Length];
                for (int i = 0; i < rs.Length; i++)
                {
                    rs[i] = value[i].ToString();
                }
                this.result = string.Join("|", rs);
            }
        }

        //投票选项
        public string[] Contents
        {
            get
            {
                // An empty Content gives one empty option, so Results then has one slot.
                if (contents == null) this.contents = this.Content.Split('|');
                return this.contents;
            }
            set
            {
                if (value == null) return;
                // Setting the options does not resize a Results array already cached, which keeps
                // its old length.
                this.contents = value;
                this.content = String.Join("|", value);                
            }
        }
        
        //总投票数
        public int TotalVote
        {
            get
            {
                int i= 0;
                // Each pass reads Results again, but Result is parsed only on the first read.
                for(int j =0 ;j<this.Results.Length ;j++)
                {
                    i+=this.Results[j];
                }
                return i;
            }
        }
        
        public static int PermissionID=11004;
    }
}

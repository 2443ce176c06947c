/*
 * Keeps per-option vote counts for a poll along with a total. The counts are parsed from and
 * written back to a "|"-separated string. DoPoll adds one ballot, incrementing each option chosen,
 * and then raises Voted.
 */
using System;

namespace Meta.Contents
{
	/// <summary>
	/// 投票
	/// </summary>
	public class PollVote
	{
		/// <summary>
		/// The number of ballots, not the sum of option counts, once DoPoll has been used; the
		/// public constructor starts it as that sum.
		/// </summary>
		private int totalPoll;
		private int[] result;

        /// <summary>
        /// 投票结束事件
        /// </summary>
		public event EventHandler Voted;

        /// <summary>
        /// 引发投票结束事件
        /// </summary>
        public void OnVoted()
        {
            if (this.Voted != null)
                this.Voted(this,new EventArgs());
        }
        /// <summary>
        /// 获取或设置数据
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns></returns>
		public int this[int index]
		{
			get
			{
				// Indexes outside the array read as 0 instead of throwing.
				if(index >= result.Length || index < 0)
					return 0;
				return result[index];
			}
			set
			{
				if(index <0)
					throw new Exception("索引超出界限");
				// Setting past the end grows the array: setting index 4 on a length-2 array makes
				// it length 5, keeps the two counts and fills the new slots with 0.
				if(index >=result.Length)
				{
					int[] rs = new int[index+1];
					for(int i =0 ;i < rs.Length;i++)
					{
						if(i<result.Length)
							rs[i] = result[i];
						else
							rs[i] = 0;
					}
					result = rs;
				}
				result[index] = value;
			}
		}

		/// <summary>
		/// 获取投票总数
		/// </summary>
		public int TotalPoll
		{
			get
			{
				return totalPoll;
			}
		}

		/// <summary>
		/// 是否有投票，如果没有投票，长度为0
		/// </summary>
		public bool HasPoll
		{
			get
			{
				return this.result.Length > 0 ;
			}
		}

        /// <summary>
        /// Trusts the given total rather than summing the counts, so the total can stay a count of
        /// ballots.
        /// </summary>
        internal PollVote(string res , int total)
        {
            if (!string.IsNullOrEmpty(res))
            {
                string[] arr = res.Split('|');
                this.result = new int[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    result[i] = TypeParse.ToInt(arr[i],0);
                }
            }
            else
            {
                this.result = new int[0];

            }
            totalPoll = total;
        }

        /// <summary>
        /// 根据字符串构造一个投票对象
        /// </summary>
        /// <param name="res"></param>
		public PollVote(string res)
		{
			if(!string.IsNullOrEmpty(res))
			{
				// "3|0|5" gives counts [3,0,5] and a total of 8; parts that fail to parse count as
				// 0.
				string[] arr = res.Split('|');
				this.result = new int[arr.Length];
				totalPoll = 0;
				for(int i = 0; i < arr.Length;i++)
				{
					result[i] = TypeParse.ToInt(arr[i],0);
					this.totalPoll += result[i];
				}
			}
			else
				this.result = new int[0];
		}

        /// <summary>
        /// 投票
        /// </summary>
        /// <param name="poll"></param>
		public void DoPoll(string poll)
		{
			if(!string.IsNullOrEmpty(poll))
			{
				// Each character is one 1-based option number: "13" adds a vote to options 0 and
				// 2, and characters that parse to 0 or less are skipped.
				for(int i =0 ;i < poll.Length ; i++)
				{
					int j = TypeParse.ToInt(poll[i].ToString())  ;
					if(j > 0)
					{
						this[j-1]++;
					}
					
				}
			}
			// The total rises by one per ballot, however many options it chose, even for an empty
			// string.
			totalPoll ++;
			OnVoted();
		}

        /// <summary>
        /// 将投票结果保存为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces the format the constructors parse: [3,0,5] becomes "3|0|5", and an empty
            // array becomes "".
            string ret = "";
            foreach (int i in result)
            {
                if (ret.Length > 0)
                    ret += "|";
                ret += i.ToString();
            }
            return ret;
        }
	}
}

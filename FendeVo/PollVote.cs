/*
 * Keeps the vote count for each option of a poll, plus a total. The counts are loaded from a
 * bar-separated string and written back the same way by ToString. DoPoll adds one vote from a
 * string of option digits and then raises Voted so listeners can react to the new counts.
 */
using System;

namespace FendeVo
{
    public class PollVote 
    {
        public event EventHandler Voted;

        public void OnVoted()
        {
            if (Voted != null)
            {
                Voted(this,new EventArgs());
            }
        }

        int totalPoll = 0;

        /// <summary>
        /// Per-option counts; the constructor always sets this array, and the indexer setter grows
        /// it when needed.
        /// </summary>
        int[] result = null;

        public int  this[int index]
        {
            get             
            {
                // Reading past the end or below zero returns 0 instead of throwing.
                if (index >= result.Length || index < 0)
                {
                    return 0;
                }
                else
                {
                    return result[index];
                }
            }
            set 
                
            {
                if (index < 0)
                {
                    throw new Exception("索引超出界限");
                }
                else if (index >= result.Length)
                {
                    // Writing past the end grows the array to index+1 slots, copying the old
                    // counts and filling the rest with zeros; for example, setting index 3 on
                    // {2,5} gives {2,5,0,value}.
                    int[] newresult = new int[index + 1];
                    for (int i = 0; i < newresult.Length;i++ )
                    {
                        if (i < result.Length)
                        {
                            newresult[i] = result[i];
                        }
                        else
                        {
                            newresult[i] = 0;
                        }
                    }
                    result = newresult;
                }

                result[index] = value;
            }
        }

        public int TotalPoll
        {
            get { return totalPoll; }
        }


        public bool HasPoll
        {
            // True when at least one option slot exists, even if every count is zero.
            get { return result.Length > 0; }
        }

        internal PollVote(string res,int total)
        {
            if (!string.IsNullOrEmpty(res))
            {
                // res like "3|0|1" gives {3,0,1}. Entries that do not convert become 0, and null
                // or empty input gives no options.
                string[] vs = res.Split('|');
                result = new int[vs.Length];
                for (int i = 0; i < vs.Length; i++)
                {
                    result[i] = Meta.Web.Utils.ToInt(vs[i], 0);
                }
            }
            else
            {
                result = new int[0];
            }
            totalPoll = total;
        }

        /// <summary>
        /// 投票
        /// </summary>
        /// <param name="poll"></param>
        public void DoPoll(string poll)
        {
            // Each character of poll stands for one option, and a '1' at position i adds one vote
            // to option i. Walking from the end means the first write grows the array to full
            // length just once. For example, counts {2,0} with "101" become {3,0,1}. The total
            // rises by one per call however many options were chosen, and then Voted fires.
            if (!string.IsNullOrEmpty(poll))
            {
                for (int i = poll.Length - 1; i > -1; i--)
                {
                    if (Meta.Web.Utils.ToInt(poll[i].ToString(), 0) == 1)
                    {
                        this[i]++;
                    }
                }
            }
            totalPoll++;
            OnVoted();
        }

        public override string ToString()
        {
            string res = "";
            foreach (int i in result)
            {
                if (res.Length > 0)
                {
                    res += "|";
                }
                res += i.ToString();
            }
            return res;
        }
    }

    

    
}

/*
 * Holds a user's eight decimal score slots, Extend1 to Extend8, and lets callers address them by
 * name. SetExtend adds an amount to the named slot rather than replacing it, and GetExtend reads a
 * slot. Both match names without regard to case by lowering the input with ToLower.
 * Scores.GetScore relies on these being the only public decimal properties when it seeds a new
 * record by reflection.
 */
using System;

namespace Meta.UC
{
    /// <summary>
    /// 用户分数
    /// </summary>
    public class UserScore
    {
        private int userid;
        /// <summary>
        /// Every slot starts at 0m, so the first SetExtend on a new object leaves exactly the
        /// amount added.
        /// </summary>
        private decimal extend1;
        private decimal extend2;
        private decimal extend3;
        private decimal extend4;
        private decimal extend5;
        private decimal extend6;
        private decimal extend7;
        private decimal extend8;

        /// <summary>
        /// The owning user's ID, which Scores also uses in its "score-{userId}" cache key and sends
        /// alone to the provider on delete.
        /// </summary>
        public int UserId
        {
            set { userid = value; }
            get { return userid; }
        }

        /// <summary>
        /// 分数1
        /// </summary>
        public decimal Extend1
        {
            set { extend1 = value; }
            get { return extend1; }
        }

        /// <summary>
        /// 分数2
        /// </summary>
        public decimal Extend2
        {
            set { extend2 = value; }
            get { return extend2; }
        }

        /// <summary>
        /// 分数3
        /// </summary>
        public decimal Extend3
        {
            set { extend3 = value; }
            get { return extend3; }
        }

        /// <summary>
        /// 分数4
        /// </summary>
        public decimal Extend4
        {
            set { extend4 = value; }
            get { return extend4; }
        }

        /// <summary>
        /// 分数5
        /// </summary>
        public decimal Extend5
        {
            set { extend5 = value; }
            get { return extend5; }
        }

        /// <summary>
        /// 分数6
        /// </summary>
        public decimal Extend6
        {
            set { extend6 = value; }
            get { return extend6; }
        }

        /// <summary>
        /// 分数7
        /// </summary>
        public decimal Extend7
        {
            set { extend7 = value; }
            get { return extend7; }
        }

        /// <summary>
        /// 分数8
        /// </summary>
        public decimal Extend8
        {
            set { extend8 = value; }
            get { return extend8; }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="ext"></param>
        /// <param name="val"></param>
        public void SetExtend(string ext, decimal val)
        {
            // Adds to the current value: with Extend3 at 5, SetExtend("EXTEND3", -2) leaves
            // Extend3 at 3, so a negative val subtracts. A name that matches no branch changes
            // nothing and raises no error. ext must not be null, because ToLower is called on it.
            if (ext.ToLower() == "extend1")
            {
                this.Extend1 += val;
                return;
            }
            else if (ext.ToLower() == "extend2")
            {
                this.Extend2 += val;
                return;
            }
            else if (ext.ToLower() == "extend3")
            {
                this.Extend3 += val;
                return;
            }
            else if (ext.ToLower() == "extend4")
            {
                this.Extend4 += val;
                return;
            }
            else if (ext.ToLower() == "extend5")
            {
                this.Extend5 += val;
                return;
            }
            else if (ext.ToLower() == "extend6")
            {
                this.Extend6 += val;
                return;
            }
            else if (ext.ToLower() == "extend7")
            {
                this.Extend7 += val;
                return;
            }
            else if (ext.ToLower() == "extend8")
            {
                // This is the last accepted name; anything other than extend1 to extend8 falls
                // through without a match.
                this.Extend8 += val;
                return;
            }
        }

        /// <summary>
        /// 获取扩展属性
        /// </summary>
        /// <param name="ext"></param>
        /// <returns></returns>
        public decimal GetExtend(string ext)
        {
            decimal retVal;
            // Uses the same case-insensitive matching as SetExtend. A null ext throws on ToLower,
            // and any unmatched name returns 0 rather than throwing.
            if (ext.ToLower() == "extend1")
            {
                retVal = this.Extend1;
            }
            else if (ext.ToLower() == "extend2")
            {
                retVal = this.Extend2;
            }
            else if (ext.ToLower() == "extend3")
            {
                retVal = this.Extend3;
            }
            else if (ext.ToLower() == "extend4")
            {
                retVal = this.Extend4;
            }
            else if (ext.ToLower() == "extend5")
            {
                retVal = this.Extend5;
            }
            else if (ext.ToLower() == "extend6")
            {
                retVal = this.Extend6;
            }
            else if (ext.ToLower() == "extend7")
            {
                retVal = this.Extend7;
            }
            else if (ext.ToLower() == "extend8")
            {
                retVal = this.Extend8;
            }
            else retVal = Convert.ToDecimal(0);

            return retVal;
        }
    }
}

/*
 * Keeps eight integer score counters for one user and lets callers reach them by name, where the
 * names extend1 to extend8 match in any case.
 */
using System;


namespace Meta.Contents
{
   /// <summary>
   /// 用户积分
   /// </summary>
    public class UserScore
    {
        /// <summary>
        /// Every counter starts at 0 until it is set through its property or through SetExtend.
        /// </summary>
        private int userid;
        private int extend1;
        private int extend2;
        private int extend3;
        private int extend4;
        private int extend5;
        private int extend6;
        private int extend7;
        private int extend8;
       

        public int UserId
        {
            get { return userid; }
            set { userid = value; }
        }

        public int Extend1
        {
            get { return extend1; }
            set { extend1 = value; }
        }

        public int Extend2
        {
            get { return extend2; }
            set { extend2 = value; }
        }

        public int Extend3
        {
            get { return extend3; }
            set { extend3 = value; }
        }

        public int Extend4
        {
            get { return extend4; }
            set { extend4 = value; }
        }

        public int Extend5
        {
            get { return extend5; }
            set { extend5 = value; }
        }

        public int Extend6
        {
            get { return extend6; }
            set { extend6 = value; }
        }

        public int Extend7
        {
            get { return extend7; }
            set { extend7 = value; }
        }

        public int Extend8
        {
            get { return extend8; }
            set { extend8 = value; }
        }


        /// <summary>
        /// Adds val to the named counter rather than replacing it, so SetExtend("EXTEND3", 5)
        /// followed by SetExtend("extend3", -2) leaves Extend3 at 3. An unknown name changes
        /// nothing and a null name throws. Unless overflow checking is enabled, a sum past
        /// int.MaxValue wraps to a negative value.
        /// </summary>
        public void SetExtend(string ext, int val)
        {
            if (ext.ToLower() == "extend1") Extend1 += val;
            else if (ext.ToLower() == "extend2") Extend2 += val;
            else if (ext.ToLower() == "extend3") Extend3 += val;
            else if (ext.ToLower() == "extend4") Extend4 += val;
            else if (ext.ToLower() == "extend5") Extend5 += val;
            else if (ext.ToLower() == "extend6") Extend6 += val;
            else if (ext.ToLower() == "extend7") Extend7 += val;
            else if (ext.ToLower() == "extend8") Extend8 += val;
        }
        /// <summary>
        /// Returns 0 for an unknown name, which cannot be told apart from a counter that really is
        /// 0; a null name throws.
        /// </summary>
        public int GetExtend(string ext)
        {
            if (ext.ToLower() == "extend1") return Extend1;
            else if (ext.ToLower() == "extend2") return Extend2;
            else if (ext.ToLower() == "extend3") return Extend3;
            else if (ext.ToLower() == "extend4") return Extend4;
            else if (ext.ToLower() == "extend5") return Extend5;
            else if (ext.ToLower() == "extend6") return Extend6;
            else if (ext.ToLower() == "extend7") return Extend7;
            else if (ext.ToLower() == "extend8") return Extend8;
                return 0 ;
        }
    }
}

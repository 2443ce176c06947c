using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace Meta.WordSeg
{
    public class Seger
    {
        private static string DictPath = "Meta.WordSeg.Resources.dict.txt";
        private string strChinese = @"[一-龥]";
        private string strNumber = @"[0-9]";
        private string strEnglish = @"[a-zA-Z]"; 
        //词典树，类static
        private static Hashtable chartable = new Hashtable();
        /// <summary>
        /// The character tree and this flag are static, so the tree is built once per process and
        /// shared by every Seger instance; LoadDict takes dictLock on each call, so only one thread
        /// builds it.
        /// </summary>
        private static bool DictLoaded = false;
        private static readonly object dictLock = new object();
        //统计词典加载时间
        private static double dictLoad = 0;
        public double DictLoadTime
        {
            get { return dictLoad; }
        }
        public double textSeg = 0;
        public double TextSegTime
        {
            get { return  textSeg; }
        }

        /// <summary>
        /// Tests the one-character string against each pattern in turn, returning 0 for a Chinese
        /// character in the range 一 to 龥, 1 for an ASCII letter, 2 for a digit, and -1 for anything
        /// else.
        /// </summary>
        private int GetCharType(string Char)
        {
            if ((new Regex(strChinese)).IsMatch(Char))
                return 0;
            if ((new Regex(strEnglish)).IsMatch(Char))
                return 1;
            if ((new Regex(strNumber)).IsMatch(Char))
                return 2;
            return -1;
        }
        #region 建立词典树
        private void LoadDict()
        {
            lock (dictLock)
            {
                if (DictLoaded)
                    return;

                BuidDictTree();

                DictLoaded = true;
            }
        }

        /// <summary>
        /// Each dictionary row becomes a path of nested Hashtables, one level per character. No
        /// end-of-word mark is stored, so any prefix of a row is a valid path.
        /// </summary>
        private void BuidDictTree()
        {
            long stime = DateTime.Now.Ticks;

            string s;
            Stream sm = this.GetType().Assembly.GetManifestResourceStream(DictPath);
            StreamReader sr = new StreamReader(sm);

            string row = sr.ReadLine();

            // Reading stops at the end of the stream or at the first blank row, so rows after a
            // blank line are never loaded.
            while (row != null && row.Trim() != "")
            {

                Hashtable t = chartable;
                for (int i = 0; i < row.Length; i++)
                {
                    s = row.Substring(i, 1);
                    if (!t.Contains(s))
                    {
                        t.Add(s, new Hashtable());
                    }
                    t = (Hashtable)t[s];

                }

                row = sr.ReadLine();
            }
            sr.Close();
            // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives seconds.
            dictLoad = (DateTime.Now.Ticks - stime) / 10000000.0;
        }
        #endregion
        #region 分词
        /// <summary>
        /// Greedy longest-path match over the tree, with no backtracking. With the rows 中国 and 中国人,
        /// the text 中国人民 walks 中, 国 and 人. 民 is not below 人, so 中国人 is emitted. 民 is not at the
        /// root, so it is emitted alone, giving 中国人, 民 and "".
        /// </summary>
        public string[] SegText(string text)
        {
            LoadDict();

            #region 切分句子
            long stime = DateTime.Now.Ticks;
            string words = "";
            Hashtable t = chartable;
            string tmp = "";
            string s;
            for (int i = 0; i < text.Length; i++)
            {
                s = text.Substring(i, 1);
                if (!t.Contains(s))
                {
                    // An empty tmp means the character is not even a first character in the tree.
                    // Letters and digits are then taken as whole runs, and other characters one at
                    // a time.
                    if (tmp == "")
                    {
                        int j = i + 1;
                        switch (GetCharType(s))
                        {
                            case 0:
                                tmp += s;
                                break;
                            case 1:
                                j = i + 1;
                                while (j < text.Length && GetCharType(text.Substring(j, 1)) == 1)
                                {
                                    j++;
                                }
                                tmp += text.Substring(i, j - i);
                                break;
                            case 2:
                                j = i + 1;
                                while (j < text.Length && GetCharType(text.Substring(j, 1)) == 2)
                                {
                                    j++;
                                }
                                tmp += text.Substring(i, j - i);
                                break;
                            default:
                                tmp += s;
                                break;

                        }
                        // Moves i to the last character consumed, so the loop's i++ resumes right
                        // after the run.
                        i = j - 1;
                    }
                    else
                    {
                        // The unmatched character ends the current word and is processed again
                        // from the root on the next pass.
                        i--;
                    }
                    words += tmp + ",";
                    tmp = "";
                    t = chartable;
                    continue;
                }
                tmp += s;

                // A path still open at the end of the text is flushed here, because no later
                // mismatch will flush it.
                if (i == text.Length - 1)
                {
                    words += tmp + ",";
                    break;
                }
                t = (Hashtable)t[s];

            }

            textSeg = (DateTime.Now.Ticks - stime) / 10000000.0;
            #endregion
            // Every word is followed by a comma, so the array ends with an empty string, and empty
            // text gives a single empty string.
            return words.Split(',');
        }
        #endregion
    }
}

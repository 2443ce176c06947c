/*
 * Splits text into words by greedy longest match against a character tree built from an embedded
 * dictionary. Each dictionary line becomes a path of nested Hashtables keyed by single characters;
 * the tree is cached and rebuilt once the cache no longer holds it, and SegText waits while a
 * rebuild is running. Characters not found in the tree are emitted alone, except runs of Latin
 * letters or of digits, which stay together.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Meta.Contents
{
    /// <summary>
    /// 简易中文分词
    /// </summary>
    public class WordSeger
    {
        static string DictPath = "Meta.Contents.Resources.dict.txt";
        /// <summary>
        /// Seconds taken by the last dictionary build: ticks are 100 ns, hence the division by
        /// 10,000,000.
        /// </summary>
        static double dictLoad = 0;

        /// <summary>
        /// 字典加载时间
        /// </summary>
        public static double DictLoadTime
        {
            get { return dictLoad; }
        }

        static Hashtable Chartable
        {
            get
            {
                string cacheKey = "MCACHE_CHARTABLE";
                Hashtable ht = MCache.Get(cacheKey) as Hashtable;
                // While another build is running this returns null instead of starting a second
                // build; SegText polls until a tree is available.
                if (ht == null && !DictLoading)
                {
                    ht = LoadDict();
                    MCache.Insert(cacheKey, ht, 300);
                }
                return ht;
            }
        }

        #region 字符类型

        static string strChinese = "[一-龥]";
        static string strNumber = "[0-9]";
        static string strEnglish = "[a-zA-Z]";

        /// <summary>
        /// Returns 0 for a character in the regex CJK range, 1 for a Latin letter, 2 for a digit
        /// and -1 otherwise.
        /// </summary>
        static int GetCharType(string Char)
        {
            if (new Regex(strChinese).IsMatch(Char))
                return 0;
            else if (new Regex(strEnglish).IsMatch(Char))
                return 1;
            else if (new Regex(strNumber).IsMatch(Char))
                return 2;
            else
                return -1;
        }
        #endregion

        #region 字典树
        static bool DictLoading = false;
        
        /// <summary>
        /// 加载字典（工具方法）
        /// </summary>
        /// <returns></returns>
        internal static Hashtable LoadDict()
        {
            if(!DictLoading)
                return BuidDictTree();
            return null;
        }
        static Hashtable BuidDictTree()
        {
            DictLoading = true;
            Hashtable Chartable = new Hashtable();
            long st = DateTime.Now.Ticks;
            string curStr;
            Stream stream = typeof(WordSeger).Assembly.GetManifestResourceStream(DictPath);
            StreamReader sr = new StreamReader(stream);
            string str = sr.ReadLine();
            // Reading stops at the end of the resource or at the first blank line, so entries
            // after a blank line are not loaded.
            while (str != null && str.Trim() != "")
            {
                Hashtable curHt = Chartable;
                for (int i = 0; i < str.Length; i++)
                {
                    curStr = str.Substring(i, 1);
                    try
                    {
                        // Words sharing a prefix share nodes; there is no end-of-word marker, so a
                        // word ends wherever the next character is not a child.
                        if (!curHt.Contains(curStr))
                            curHt.Add(curStr, new Hashtable());
                        curHt = curHt[curStr] as Hashtable;
                    }
                    catch
                    {
                        //有重复词不处理       
                    }
                }
                str = sr.ReadLine();
            }
            sr.Close();
            sr.Dispose();
            dictLoad = (DateTime.Now.Ticks - st) / 10000000.0;
            DictLoading = false;
            return Chartable;
        }
        #endregion

        #region 分词方法
        /// <summary>
        /// 分词方法
        /// </summary>
        /// <param name="text">文本</param>
        /// <param name="segTime">分词耗时</param>
        /// <returns></returns>
        public static string[] SegText(string text, out double segTime)
        {
            long st = DateTime.Now.Ticks;
            string re = "";
            Hashtable curHt = Chartable;
            // Blocks the caller, one second at a time, until the dictionary tree exists.
            while (curHt == null)
            {
                Thread.Sleep(1000);
                curHt = Chartable;
            }
            string startPs = "";
            for (int i = 0; i < text.Length; i++)
            {
                string curStr = text.Substring(i, 1);
                //是否已经最底层（词尾）字 
                if (!curHt.Contains(curStr))
                {
                    // With no partial word pending, one unit is taken from the current position: a
                    // single character, or a whole run of letters or digits, and i jumps to the
                    // run's end.
                    if (startPs == "")
                    {
                        #region 单字索引
                        int j = i + 1;
                        switch (GetCharType(curStr))
                        {
                            case 0:
                                startPs += curStr;
                                break;
                            case 1:
                                j = i + 1;
                                for (; j < text.Length; j++)
                                {
                                    if (GetCharType(text.Substring(j, 1)) != 1)
                                        break;
                                }
                                startPs += text.Substring(i, j - i);
                                break;
                            case 2:
                                j = i + 1;
                                for (; j < text.Length; j++)
                                {
                                    if (GetCharType(text.Substring(j, 1)) != 2)
                                        break;
                                }
                                startPs += text.Substring(i, j - i);
                                break;
                            default:
                                startPs += curStr;
                                break;
                        }
                        i = j - 1;
                        #endregion
                    }
                    else
                        i--;
                    // When a partial word was pending, i was stepped back so the character that
                    // broke the match is read again from the root.
                    re += startPs + ",";
                    startPs = "";
                    curHt = Chartable;
                }
                else
                {
                    startPs += curStr;
                    //是否最后一字
                    if (i == text.Length - 1)
                    {
                        // The last character always closes the pending word, even if the tree
                        // continues below it.
                        re += startPs + ",";
                        break;
                    }
                    curHt = curHt[curStr] as Hashtable;
                }
            }
            curHt = null;
            segTime = (DateTime.Now.Ticks - st) / 10000000.0;
            // Example with the dictionary holding 中国 and 人 found neither at the root nor under 国:
            // "中国人" builds "中国,人," and splits to "中国", "人" and a trailing empty string.
            return re.Split(new char[] { ',' });
        }
        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
        }
        #endregion
    }
}

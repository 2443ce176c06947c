/*
 * Splits text into words with a dictionary trie, and also defines the BizPrice content type. The
 * trie is nested Hashtables keyed by one-character strings, built once from an embedded resource
 * on a background thread; LoadDict starts that thread, and SegText waits on dictLock until the
 * build signals completion before walking the trie. BizPrice is an Attach item of type bizp whose
 * Trend compares its price with another bizp item of the same owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Meta.Contents
{
    public class WordSeger2
    {
        #region 中文分词

        /// <summary>
        /// 获取检查字符的类型
        /// </summary>
        /// <param name="Char"></param>
        /// <returns></returns>
        static int GetCharType(string Char)
        {
            // Returns 0 for a character in the strChinese range, 1 for an ASCII letter, 2 for a
            // digit and -1 for anything else; a new Regex is built on each call.
            if (new Regex(strChinese).IsMatch(Char)) return 0;
            if (new Regex(strEnglish).IsMatch(Char)) return 1;
            if (new Regex(strNumber).IsMatch(Char)) return 2;
            return -1;
        }

        static string DictPath = "Meta.Contents.Resources.dict.txt";
        /// <summary>
        /// Root of the trie: each key maps to the Hashtable of characters that may follow it. Nodes
        /// carry no end-of-word mark, so matching follows any path that exists.
        /// </summary>
        static Hashtable chartable = new Hashtable();
        static bool DictLoaded = false;
        /// <summary>
        /// Seconds taken by the build; ticks are 100 ns, so 10,000,000 ticks make one second.
        /// </summary>
        static double dictLoad= 0;
        public static double DictLoadTime
        {
            get {
                return dictLoad;
            }
        }

        static readonly object dictLock = new object();

        internal static void LoadDict(){
            lock (dictLock)
            {
                // Checking both flags under the lock means concurrent callers start at most one
                // build thread.
                if (!DictLoaded && !DictLoading)
                {
                    DictLoading = true;
                    new Thread(BuidDictTree).Start();
                }
            }
        }

        /// <summary>
        /// 构建字典树
        /// </summary>
        static void BuidDictTree() {
            DictLoading = true;
            long start = DateTime.Now.Ticks;
            string current;
            Hashtable currenttable;
            // The resource is read from the assembly that contains WordSeger.
            System.IO.Stream s = typeof(Meta.Contents.WordSeger).Assembly.GetManifestResourceStream(DictPath);
            StreamReader sr = new StreamReader(s);

            string cnStr = sr.ReadLine();
            // Reading stops at the first empty or whitespace-only line, so entries after it are
            // not added.
            while (cnStr != null && cnStr.Trim() != "")
            {
                currenttable = chartable;
                for (int i = 0; i < cnStr.Length; i++)
                {
                    current = cnStr.Substring(i, 1);
                    try
                    {
                        if (!currenttable.Contains(current))
                        {
                            currenttable.Add(current, new Hashtable());
                        }
                        currenttable = (Hashtable)currenttable[current];
                    }
                    catch {
                        
                    }
                }
                cnStr = sr.ReadLine();
            }
            sr.Close();
            sr.Dispose();
            dictLoad = (double)(DateTime.Now.Ticks - start) / 10000000;
            // The flags change and PulseAll run under the same lock SegText waits on, so no waiter
            // misses the completion.
            lock (dictLock)
            {
                DictLoaded = true;
                DictLoading = false;
                Monitor.PulseAll(dictLock);
            }
        }

        /// <summary>
        /// 分词
        /// </summary>
        /// <param name="text">进行分词的文本</param>
        /// <param name="segTime"></param>
        /// <returns></returns>
        public static string[] SegText(string text,out double segTime )
        {
            LoadDict();
            lock (dictLock)
            {
                // Blocks only while a build is running; once DictLoaded is set, later calls pass
                // straight through.
                while (!DictLoaded && DictLoading)
                {
                    Monitor.Wait(dictLock);
                }
            }
            long start = DateTime.Now.Ticks;

            string ResultText = "";
            Hashtable CurChar = chartable;

            string currentword = "";
            // Greedy longest match: while the current node has the next character the word grows,
            // otherwise the word so far is emitted. With only 中国 in the dictionary, 中国人abc gives
            // 中国, then 人 alone, then abc as one letter run, and the split returns those three plus
            // a trailing empty string.
            for (int i = 0; i < text.Length; i++)
            {
                string newchar = text.Substring(i, 1);
                if (!CurChar.Contains(newchar))
                {
                    if (currentword == "")
                    {
                        // No dictionary word is in progress, so the character is classified:
                        // letters and digits take the whole run of their kind, while Chinese
                        // characters and symbols, spaces included, stand alone.
                        int j = i + 1;
                        switch (GetCharType(newchar))
                        {
                            case 0://是中文
                                currentword += newchar;
                                break;
                            case 1://是英文
                                j = i + 1;
                                for (; j < text.Length; j++)
                                {
                                    int ncharType = GetCharType(text.Substring(j, 1));
                                    if (ncharType != 1)
                                        break;
                                }
                                currentword += text.Substring(i, j - i);
                                break;
                            case 2:		//是数字
                                j = i + 1;
                                for (; j < text.Length; j++)
                                {
                                    int ncharType = GetCharType(text.Substring(j, 1));
                                    if (ncharType != 2)
                                        break;
                                }
                                currentword += text.Substring(i, j - i);
                                break;
                            default:		//是符号
                                currentword += newchar;
                                break;
                        }
                        // Skips past the run consumed above; for a single character j-1 equals i.
                        i = j - 1;
                    }
                    else
                    {
                        // Steps back so this character is tried again from the root after the
                        // pending word is emitted.
                        i--;
                    }
                    ResultText += currentword + ",";
                    currentword = "";
                    CurChar = chartable;
                }
                else
                {
                    currentword += newchar;
                    // The loop ends here, so the pending word must be emitted now.
                    if (i == text.Length - 1)//如果是最后一个字符
                    {
                        ResultText += currentword + ",";
                        break;
                    }
                    else
                        CurChar = (Hashtable)CurChar[newchar];
                    }
                }
            CurChar = null;
            // Measures segmentation only, not the wait for the dictionary.
            segTime = (double)(DateTime.Now.Ticks - start) / 10000000;

            // Every token is followed by a comma, so the array always ends with an empty string;
            // empty text gives a single empty string.
            return ResultText.Split(',');
            }

        static bool DictLoading = false;
        static string strChinese = "[一-龥]";
        static string strNumber = "[0-9]";
        static string strEnglish = "[a-zA-Z]";

        #endregion

        #region 资源清理
        public void Dispose() { }

        #endregion


    }
    public class BizPrice :   Attach 
    {
        decimal price;

        string body;
        public decimal NfPrice
        {
            get {
                // A negative price is reset to zero in the field itself, not only in the returned
                // value.
                if (price < 0)
                {
                    price = 0.00M;
                }
                System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                 nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;  
                // Formatting with N in en-US and parsing back rounds to two decimals: 1234.567
                // becomes "1,234.57" and then 1234.57.
                return decimal.Parse(price.ToString("N",nfi), nfi);
            }
        }
        public decimal Price
        {
            get { return price; }
            set { price=value; }
        }

            public string Body
        {
            get { return body; }
            set { body = value; }
        }
  

        public override void SetParams(System.Collections.Specialized.NameValueCollection param)
        {
            // Uses the first channel parameter whose code is ownertype in any letter case; if its
            // value names no configured plugin, TypeId keeps its current value.
            int cid = TypeParse.ToInt(param["cid"]);
            List<ChannelParameter> paramCol = Meta.Contents.Channels.GetParams(cid);
            foreach (ChannelParameter pi in paramCol)
            {
                if (pi.ParamCode.ToLower() == "ownertype")
                {
                    PluginItem ownerType = Meta.Contents.ContentConfig.GetConfig().Get(pi.ParamValue);
                    if (ownerType == null)
                    {
                        break;
                    }
                    this.TypeId = ownerType.ID;
                    break;
                }
            }
        }
        /// <summary>
        /// Returning false makes SearchX skip LoadExtendData for these items.
        /// </summary>
        public override bool AllowExtend
        {
            get { return false; }
        }

        public override string ContentType
        {
            get { return "bizp"; }
        }

    /// <summary>
    /// -1 marks a trend not yet computed.
    /// </summary>
    private int trend = -1;
    /// <summary>
    /// 趋势
    /// </summary>

    public  int Trend
    {
        get {
            // Computed once an Owner is set, then cached; with no Owner the -1 stays and the
            // lookup is tried again on the next read.
            if (this.trend == -1 && this.Owner != null)
            {
                // Takes the first bizp item for the owner (page 1, size 1): a higher price there
                // gives 1, a lower one 2, an equal price or no item gives 0.
                Meta.Data.ObjectSet set = Meta.Contents.Accessor.GetAttachContents("bizp", Owner, userid, 1, 1, new Meta.Data.SortOrder());
                if (set.HasData) { 
                    BizPrice bz=set.List[0] as BizPrice;
                    if (bz.Price > this.Price)
                    {
                        this.trend = 1;
                    }
                    else if (bz.Price < this.Price)
                    {
                        this.trend = 2;
                    }
                    else
                    {
                        this.trend =0;
                    }
                }
                else {
                    this.trend = 0;
                }
            }

            return this.trend;
        }
        // Setting -1 makes the next read compute the trend again.
        set { this.trend=value; }
    }
    }
}

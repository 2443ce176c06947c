/*
 * Holds one downloadable item's details on top of the shared content base, and turns its
 * multi-line Address text into named links. Address is split on carriage returns into
 * DownloadAddress entries, and each entry is split on spaces into a name and a URL. Adds builds
 * that array on first read and keeps it, and DownloadUrl renders every entry through AddFormat and
 * joins the results.
 */
using System;

namespace FendeVo.Downloads
{
	/// <summary>
	/// Download 的摘要说明
	/// </summary>
	public class Download:FendeVo.Content
	{
        #region propertys
        /// <summary>
        /// Returns the same text that Register sets as this content type's Code.
        /// </summary>
        public override string ContentType
        {
            get { return "Download"; }
        }

        private int sortid;
        public int SortId
        {
            get { return sortid; }
            set { sortid = value; }
        }

        string thumbnail;
        public string Thumbnail
        {
            get { return thumbnail; }
            set { thumbnail = value; }
        }

        string homepage;
        public string HomePage
        {
            get { return homepage; }
            set { homepage = value; }
        }

        string demourl;
        public string DemoUrl
        {
            get { return demourl; }
            set { demourl = value; }
        }

        private string filename;
        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        private string filesize;
        public string FileSize
        {
            get { return filesize; }
            set { filesize = value; }
        }

        /// <summary>
        /// 版本
        /// </summary>
        private string version;
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        private int languagetype;
        /// <summary>
        /// 语言类型
        /// </summary>
        public int LanguageType
        {
            get { return languagetype; }
            set { languagetype = value; }
        }

        private int authorizationtype;
        /// <summary>
        /// 授权形式
        /// </summary>
        public int AuthorizationType
        {
            get { return authorizationtype; }
            set { authorizationtype = value; }
        }

        private string os;
        /// <summary>
        /// 运行系统
        /// </summary>
        public string OS
        {
            get { return os; }
            set { os = value; }
        }

        private string address;
        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        private int levelly;
        /// <summary>
        /// 级别
        /// </summary>
        public int Levelly
        {
            get { return levelly; }
            set { levelly = value; }
        }


        /// <summary>
        /// Used by DownloadUrl as its format string, with each entry's name as argument 0 and its
        /// URL as argument 1; a null format makes string.Format throw.
        /// </summary>
        private string addFormat;
        /// <summary>
        /// 地址及名称格式
        /// {0}为名称{1}为地址
        /// <a href="{1}">{0}</a>
        /// </summary>
        public string AddFormat
        {
            get { return addFormat; }
            set { addFormat = value; }
        }

        /// <summary>
        /// 连接格式地址
        /// </summary>
        public string DownloadUrl
        {
            get
            {
                DownloadAddress[] adds = Adds;

                string html = "";

                // Entries are joined with no separator: with AddFormat "[{0}]{1}" and Address "A
                // u1\rB u2" the result is "[A]u1[B]u2".
                foreach (DownloadAddress add in adds)
                {
                    html += string.Format(addFormat, add.Name, add.Url);
                }

                return html;
            }
        }

        /// <summary>
        /// Cache for Adds; it stays null until Adds is first read, and later changes to Address do
        /// not rebuild it.
        /// </summary>
        DownloadAddress[] adds;
        /// <summary>
        /// downlaod相关地址
        /// </summary>
        public DownloadAddress[] Adds
        {
            get
            {
                if (adds == null)
                {
                    // Each carriage-return-separated part becomes one entry, so an empty Address
                    // still yields one entry, with null name and URL.
                    string[] ads = Address.Split('\r');

                    adds = new DownloadAddress[ads.Length];

                    for (int i = 0; i < adds.Length; i++)
                    {
                        adds[i] = new DownloadAddress(ads[i]);
                    }
                }

                return adds;
            }
        }
        #endregion

        public Download()
        {
        }
	}

    /// <summary>
    /// 数据类
    /// </summary>
    public class DownloadAddress
    {
        private string name;
        private string url;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Splits on single spaces: "Main u1 extra" gives Name "Main" and Url "u1" and ignores the
        /// rest; a line with no space sets only Name, and a null or empty line leaves both null.
        /// </summary>
        public DownloadAddress(string address)
        {
            if (!string.IsNullOrEmpty(address))
            {
                string[] add = address.Split(' ');

                name = add[0];

                if (add.Length > 1)
                    url = add[1];
            }
        }

        /// <summary>
        /// Joins with one space, so an entry without a URL prints its name followed by a trailing
        /// space.
        /// </summary>
        public override string ToString()
        {
            return Name + " " + url;
        }
    }
}

/*
 * Groups static file and web helpers: backing up files, reading embedded template resources
 * through the ASP.NET cache, reading text from disk or over HTTP, and finding .htm files whose
 * bytes are not valid UTF-8. GetHtml is the template entry point. It goes through
 * LoadFileFromCache, which calls LoadAssemblyFiles only on a cache miss and keeps the bytes in
 * HttpContext.Current.Cache. The UTF-8 scan pairs FindNoUTF8File with the private IsUTF8 byte
 * checker.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Text;


namespace Meta
{
    /// <summary>
    /// 为文件操作提供一些简单的方法.
    /// </summary>
    public static class IOHelper
    {
        /// <summary>
        /// 备份文件
        /// </summary>
        /// <param name="sourceFileName">源文件名</param>
        /// <param name="destFileName">备份文件名</param>
        /// <param name="overwrite">是否覆盖目的文件</param>
        /// <returns>成功备份文件</returns>
        public static bool BackupFile(string sourceFileName, string destFileName, bool overwrite)
        {
            // A missing source throws rather than returning false. False means only that the
            // target exists and overwrite was off; otherwise the copy always overwrites.
            if (!File.Exists(sourceFileName))
            {
                throw new FileNotFoundException(sourceFileName + "文件不存在！");
            }
            if (!overwrite && File.Exists(destFileName))
            {
                return false;
            }
            try
            {
                File.Copy(sourceFileName, destFileName, true);
                return true;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public static bool BackupFile(string sourceFileName, string destFileName)
        {
            return BackupFile(sourceFileName, destFileName, true);
        }

        #region 模版文件操作
        /// <summary>
        /// Prefix of the manifest resource names; files must be embedded under this namespace path
        /// to be found.
        /// </summary>
        private static readonly string RESOURCE_FILE_PREFIX = "Meta.Resources.";
        /// <summary>
        /// 从程序集的内置资源中加载文件内容
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>文件的二进制格式</returns>
        private static byte[] LoadFileFromCache(string filename)
        {
            byte[] ModuleFile;
            HttpContext context = HttpContext.Current;
            // Example: filename "home.page" gives the key "MCACHE_META_RESOURCES_HOME_PAGE";
            // upper-casing means names differing only in case share one cache entry.
            string cacheKey = ("MCACHE_" + (RESOURCE_FILE_PREFIX + filename).ToUpper()).Replace(".", "_");
            // Requires a current HTTP context. No expiry is set here, so a resource is read from
            // the assembly once and reused until the cache drops it.
            if (context.Cache[cacheKey] == null)
            {
                ModuleFile = LoadAssemblyFiles(filename);
                context.Cache[cacheKey] = ModuleFile;
            }
            else
            {
                ModuleFile = (byte[])context.Cache[cacheKey];
            }
            return ModuleFile;
        }
        /// <summary>
        /// 从装载模版文件
        /// </summary>
        /// <param name="filename">模版文件名</param>
        /// <returns>文件字节数组</returns>
        public static byte[] LoadAssemblyFiles(string filename)
        {
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }
            string resourceName = RESOURCE_FILE_PREFIX + filename;
            byte[] buffer;
            System.Reflection.Assembly assm = typeof(IOHelper).Assembly;	//不是用当前程序集对象的属性，而是针对某一类所在的程序集  
            // Lookup is by the full name, e.g. "Meta.Resources.home.page", and resource names are
            // case-sensitive.
            Stream sm = assm.GetManifestResourceStream(resourceName);
            buffer = new byte[sm.Length];
            sm.Read(buffer, 0, buffer.Length); //整个一次读取完 
            sm.Close();
            return buffer;
        } 
        public static StringBuilder GetHtml(string filename)
        {
             
            byte[] path = LoadFileFromCache(filename);
            // Null bytes and empty bytes both report the name as not found.
            if (path == null)
            {
                throw new ArgumentNullException("filename", "isn't find " + filename);
            }
            if (path.Length == 0)
            {
                throw new ArgumentNullException("filename", "isn't find " + filename);
            }
            // Encoding.Default is the system ANSI code page, so templates must be saved in that
            // encoding; WebPageHandler sends them out with the same encoding.
            return new StringBuilder(Encoding.Default.GetString(path));
        } 
        #endregion
        /// <summary>
        /// 从文件读取字符串
        /// </summary>
        /// <param name="fileName">文件路径</param>
        /// <param name="codeName">编码 默认UTF-8</param>
        /// <returns>字符串</returns>
        public static string GetStringFromFile(string fileName, string codeName)
        {
            if (string.IsNullOrEmpty(codeName))
            {
                codeName = "utf-8";
            }
            Encoding codeType = Encoding.GetEncoding(codeName);
            string filename = MContext.MapPath(fileName);

            // Removing the file name leaves its directory, e.g. C:\site\data\a.txt gives
            // C:\site\data\. The directory and an empty file are created if absent, so a new path
            // reads as an empty string.
            string fname = filename.Replace(Path.GetFileName(filename), "");
            if (!Directory.Exists(fname))
            {
                Directory.CreateDirectory(fname);
            }
            if (!File.Exists(filename))
            {
                File.Create(filename).Close();
            }
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(filename, codeType);
                return sr.ReadToEnd();
            }
            catch (System.Exception ex)
            {
                // On a read failure the exception message is returned as the result.
                return ex.Message;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// 获取网址源文本
        /// </summary>
        /// <param name="url">网址</param>
        /// <param name="charset">编码</param>
        /// <returns>网址源文本</returns>
        public static string GetStringFromRequest(string url, string charset)
        {
            // Returns the body only for a 200 response. Any other status, and any exception,
            // leaves the result as an empty string; this includes the WebException that
            // GetResponse throws for error statuses.
            bool isSucceed = false;
            HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            myHttpWebRequest.AllowAutoRedirect = true;
            myHttpWebRequest.KeepAlive = false;
            myHttpWebRequest.Method = "GET";
            string str = "";
            HttpWebResponse myHttpWebResponse = null;
            try
            {
                myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
                isSucceed = true;
                if (myHttpWebResponse.StatusCode != HttpStatusCode.OK)
                {
                    isSucceed = false;
                }
                if (isSucceed)
                {
                    // Without a charset the body is decoded with the system ANSI code page.
                    Encoding k = Encoding.Default;
                    if (!string.IsNullOrEmpty(charset))
                    {
                        k = Encoding.GetEncoding(charset); //编码  
                    }
                    Stream resStream = myHttpWebResponse.GetResponseStream();
                    StreamReader sr = new StreamReader(resStream, k);
                    str = sr.ReadToEnd();
                    sr.Close();
                }
                if (myHttpWebResponse != null)
                {
                    myHttpWebResponse.Close();
                }
            }
            catch
            {
            }
            return str;
        }

        /// <summary>
        /// 获取源Html
        /// </summary>
        /// <param name="url">网址</param>
        /// <returns></returns>
        public static string GetSourceTextByUrl(string url)
        {

            WebRequest wReq = WebRequest.Create(url);
            // The timeout is in milliseconds, so 20 seconds. Unlike GetStringFromRequest, failures
            // propagate to the caller, and the reader's default UTF-8 decoding applies.
            wReq.Timeout = 20000;
            using (WebResponse wResp = wReq.GetResponse())
            using (Stream s = wResp.GetResponseStream())
            using (StreamReader sr = new StreamReader(s))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="url">虚拟路径</param>
        /// <returns></returns>
        public static bool FileExist(string url)
        {
            // Drops any query string first, e.g. "/a/b.aspx?id=1" checks "/a/b.aspx".
            string[] files = url.Split('?');
            string v = MContext.MapPath(files[0]);
            return File.Exists(v);
        }

        /// <summary>
        /// 查找非UTF-8编码的htm文件
        /// </summary>
        /// <param name="Path">路径</param>
        /// <returns></returns>
        public static string[] FindNoUTF8File(string Path)
        {
            StringBuilder dd = new StringBuilder();
            DirectoryInfo dInfo = new DirectoryInfo(Path);
            // Only files directly in the folder are scanned. Only the .htm extension matches,
            // compared case-insensitively, so .html files are not included.
            FileInfo[] MyFile = dInfo.GetFiles();
            for (int i = 0; i < MyFile.Length; i++)
            {
                if (MyFile[i].Extension.ToLower().Equals(".htm"))
                {
                    System.IO.FileStream FSstream_source = new System.IO.FileStream(MyFile[i].FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);

                    // Each file is opened read-only, checked byte by byte, and closed before its
                    // name may be recorded.
                    bool blResult = IsUTF8(FSstream_source);
                    FSstream_source.Close();

                    //如果不是UTF-8则记录
                    if (!blResult)
                    {
                        dd.Append(MyFile[i].FullName);
                        dd.Append( "\r\n");  
                    }


                   

                }

            }
            // Names are joined with CRLF and split back apart by StringHelper.Split.
            return  StringHelper.Split(dd.ToString(), "\r\n"); ;
        }

        /// <summary>
        /// Walks the stream once as a UTF-8 state machine in which cOctets counts continuation
        /// bytes still owed. Returns false for a malformed sequence and for a truncated final
        /// character. It also returns false for a file that is entirely ASCII, including an empty
        /// file, so only files with at least one valid multi-byte character count as UTF-8.
        /// </summary>
        private static bool IsUTF8(System.IO.FileStream sbInputStream)
        {
            int i;
            byte cOctets = 0;  // octets to go in this UTF-8 encoded character
            byte chr, ch;
            bool bAllAscii = true;
            long iLen = sbInputStream.Length;
            cOctets = 0;
            for (i = 0; i < iLen; i++)
            {
                chr = (byte)sbInputStream.ReadByte();
                if ((chr & 0x80) != 0) bAllAscii = false;
                if (cOctets == 0)
                {
                    // Counts the leading 1 bits of a lead byte by shifting left. For 0xE4 (1110
                    // 0100) three shifts see a set high bit, giving 3, and the decrement leaves 2
                    // continuation bytes expected.
                    if (chr >= 0x80)
                    {
                        do
                        {
                            chr <<= 1;
                            cOctets++;
                        }
                        while ((chr & 0x80) != 0);

                        cOctets--;
                        // A byte of the form 10xxxxxx has one leading 1, which leaves 0 after the
                        // decrement, so a continuation byte with no lead byte is rejected.
                        if (cOctets == 0)
                            return false;
                    }
                }
                else
                {
                    // Continuation bytes must match 10xxxxxx under the mask 0xC0.
                    if ((chr & 0xC0) != 0x80)
                        return false;
                    cOctets--;
                }
            }
            // Bytes still owed at end of file mean the last character was cut short.
            if (cOctets > 0)
            {
                return false;
            }if (bAllAscii)
                return false; return true;
        }
     
    }
}

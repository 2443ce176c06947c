/*
 * Maps URL names to paths read from urls.config and keeps the map in MCache, tied to the file by a
 * CacheDependency. FormatUrl and GetUrl look a name up, turn every '^' into '&', and pass the text
 * through Locations.Fomat; the params overload then applies string.Format. ResolveUrl turns
 * '~'-prefixed paths into application-rooted ones. RSACrypto signs and verifies data with a SHA256
 * digest and RSA PKCS#1 signatures, using keys in XML form. Its file overloads read the whole file
 * and exchange signatures as text through TypeParse.
 */
using System.Collections.Specialized;
using System.Web.Caching;
using System.Xml;
using System.IO;

namespace Meta
{
    public static class Urls
    {

        /// <summary>
        /// Cache slot for the parsed map; Refresh removes it so the next GetConfigData reloads the
        /// file.
        /// </summary>
        private static string key = "MCACHE_CONFIG_URLS";

        /// <summary>
        /// Returns null when nothing is cached and urls.config is missing; both public lookups turn
        /// that null into "#".
        /// </summary>
        private static NameValueCollection GetConfigData()
        {
            NameValueCollection nvc = MCache.Get(key) as NameValueCollection;
            if (nvc == null)
            {
                // The file name is appended with no separator, so the path depends on ConfigPath
                // supplying its own trailing separator.
                string file = MContext.MapPath(AppSettings.ConfigPath + "urls.config");
                if (File.Exists(file))
                {
                    // Binding the cache entry to the file means edits to urls.config evict the map
                    // and force a reparse.
                    CacheDependency dependency = new CacheDependency(file);
                    nvc = new NameValueCollection();
                    XmlDocument doc = new XmlDocument();

                    doc.Load(file);

                    // Expects a root element named "urls"; every non-comment child needs both name
                    // and path attributes, or the indexer yields null and the line below throws.
                    foreach (XmlNode node in doc.SelectSingleNode("urls").ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Comment) continue;
                        // A repeated name is appended rather than replaced, so the later lookup
                        // returns both paths joined by a comma.
                        nvc.Add(node.Attributes["name"].Value, node.Attributes["path"].Value);
                    }
                    MCache.Max(key, nvc, dependency);
                }
            }
            return nvc;
        }

        /// <summary>
        /// 格式化url,如果是相对地址则根据配置文件自动转换成绝对地址
        /// </summary>
        /// <param name="name">网址名称</param>
        /// <param name="parameters">替换URL中的参数</param>
        /// <returns></returns>
        public static string FormatUrl(string name, params object[] parameters)
        {
            NameValueCollection items = GetConfigData();

            // An unknown name still falls through as "#" below and is formatted like any other
            // path.
            if (items == null) return "#";

            string str = items[name.ToLower()];
            string sz = str == null ? "#" : str; items = null;
            // Lets config paths write '^' wherever the final URL needs '&'.
            sz = sz.Replace("^", "&");
            sz = Locations.Fomat(sz);
            // If Fomat leaves it unchanged, path "user.aspx?id={0}^tab={1}" with parameters 5 and
            // "info" yields "user.aspx?id=5&tab=info". A placeholder index beyond the supplied
            // parameters throws FormatException.
            return string.Format(sz, parameters);
        }
        /// <summary>
        /// 处理相对URL和绝对地址无转换
        /// </summary>
        /// <param name="url">需要处理的地址</param>
        /// <returns>处理完的地址</returns>
        public static string FormatUrl(string url)
        {
            url = url.Replace("^", "&");
            return Locations.Fomat(url);
        }

        /// <summary>
        /// 转为绝对地址
        /// </summary>
        /// <param name="name">网址名称</param>
        /// <returns></returns>
        public static string GetUrl(string name)
        {
            NameValueCollection items = GetConfigData();
            // Unlike the params overload of FormatUrl, this checks name first, so a null name
            // gives "#" instead of throwing at ToLower.
            if (items == null || string.IsNullOrEmpty(name)) return "#";

            string str = items[name.ToLower()];
            string sz = str == null ? "#" : str; items = null;
            sz = sz.Replace("^", "&");
            return Locations.Fomat(sz);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public static void Refresh()
        {
            MCache.Remove(key);
        }

        #region 相对url到绝对url的转换


        /// <summary>
        /// A null url throws on Length; an empty one or one without a leading '~' is returned
        /// untouched, and a lone "~" returns appPath.
        /// </summary>
        public static string ResolveUrl(string  appPath, string  url)
        {
            if (url.Length == 0 || url[0] != '~')
            {
                return url;		// there is no ~ in the first character position, just return the url
            }

            if (url.Length == 1)
            {
                return appPath;  // there is just the ~ in the URL, return the appPath
            }

            // The appPath.Length > 1 tests keep a root appPath of "/" from doubling the slash:
            // with "/app", "~/a.aspx" gives "/app/a.aspx" and "~x" gives "/app/x"; with "/", they
            // give "/a.aspx" and "/x".
            if (url[1] == '/' || url[1] == '\\')
            {
                // url looks like ~/ or ~\
                if (appPath.Length > 1)
                    return appPath + "/" + url.Substring(2);
                else
                    return "/" + url.Substring(2);
            }
            else
            {
                // url looks like ~something
                if (appPath.Length > 1)
                    return appPath + "/" + url.Substring(1);
                else
                    return appPath + url.Substring(1);
            }
        }

        /// <summary>
        /// 根据当前站点的虚拟地址转换输入的相对地址为绝对地址
        /// </summary>
        /// <param name="url">需要转换的URL</param>
        /// <returns>返回地址String类型</returns>

        public static string ResolveUrl(string url)
        {
            // Fomat runs before '~' resolution, so any '~' it produces is resolved as well.
            url = Locations.Fomat(url);
            return ResolveUrl(MContext.ApplicationPath, url);

        }

        #endregion

    }

    /// <summary>
    /// 使用非对称密钥RSA进行加密解密
    /// </summary>
    public static class RSACrypto
    {
        /// <summary>
        /// 创建公钥/私钥对。
        /// </summary>
        /// <param name="containerName">密钥容器名称</param>
        /// <param name="privatekey">是否创建私钥</param>
        /// <returns></returns>
        public static string GetKeyFromContainer(string containerName, bool privatekey)
        {
            //'创建非对称密钥的密钥容器参数
            System.Security.Cryptography.CspParameters cspParam = new System.Security.Cryptography.CspParameters();
            //'containerName是存储非对称密钥的“文件”
            cspParam.KeyContainerName = containerName;
            // A named container makes the CSP load the key pair stored under that name, or
            // generate and persist one. Passing privatekey true exports the private parameters
            // too.
            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(cspParam);
            return rsa.ToXmlString(privatekey);
        }

        /// <summary>
        /// 进行签名,这里采用了RSA+SHA256的摘要加密方法
        /// </summary>
        /// <param name="privateKey">私钥</param>
        /// <param name="buffer">文件内容</param>
        /// <returns></returns>
        public static byte[] CreateSignature(string privateKey, byte[] buffer)
        {
            byte[] hashValue;
            System.Security.Cryptography.SHA256Managed SHA256 = new System.Security.Cryptography.SHA256Managed();
            // The formatter signs this digest, not the raw buffer, so verification must hash the
            // same bytes with the same algorithm.
            hashValue = SHA256.ComputeHash(buffer);

            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
            // Replaces the provider's generated key with the supplied one; XML with only public
            // parameters cannot produce a signature.
            rsa.FromXmlString(privateKey);
            //初始化用私钥格式化RSAPKCS1SignatureFormatter类
            System.Security.Cryptography.RSAPKCS1SignatureFormatter rsaFormatter = new System.Security.Cryptography.RSAPKCS1SignatureFormatter(rsa);
            //指定摘要加密算法为SHA256
            rsaFormatter.SetHashAlgorithm("SHA256");
            //返回签名
            return rsaFormatter.CreateSignature(hashValue);
        }

        /// <summary>
        /// 验证时调用
        /// </summary>
        /// <param name="publicKey">公钥</param>
        /// <param name="buffer">文件内容</param>
        /// <param name="signedHashValue">签名</param>
        /// <returns></returns>
        public static bool VerifySignature(string publicKey, byte[] buffer, byte[] signedHashValue)
        {
            byte[] hashValue;
            System.Security.Cryptography.SHA256Managed SHA256 = new System.Security.Cryptography.SHA256Managed();
            // Recomputes the digest over the given bytes; any change to them makes the check below
            // return false.
            hashValue = SHA256.ComputeHash(buffer);

            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);
            //初始化用公钥格式化RSAPKCS1SignatureDeformatter类
            System.Security.Cryptography.RSAPKCS1SignatureDeformatter rsaDeFormatter = new System.Security.Cryptography.RSAPKCS1SignatureDeformatter(rsa);
            //指定摘要加密算法为SHA256
            rsaDeFormatter.SetHashAlgorithm("SHA256");
            //验证签名
            return rsaDeFormatter.VerifySignature(hashValue, signedHashValue);
        }

        /// <summary>
        /// 创建签名
        /// </summary>
        /// <param name="privateKey">私钥</param>
        /// <param name="fileName">需要检验的文件的全文件名</param>
        /// <returns>RSA签名</returns>
        public static string CreateSignature(string privateKey, string fileName)
        {
            if (!File.Exists(fileName))
            {
                // A missing file yields an empty string rather than an exception.
                return "";
            }
            FileStream fs = File.OpenRead(fileName);
            byte[] file = new byte[fs.Length];
            fs.Read(file, 0, file.Length);
            fs.Close();
            byte[] hashValue = RSACrypto.CreateSignature(privateKey, file);
            // The string overload of VerifySignature decodes with TypeParse.HexToBytes, so this
            // encoding must match it for a signature to round-trip.
            return TypeParse.BytesToString(hashValue);
        }

        /// <summary>
        /// Pkcs验证
        /// </summary>
        /// <param name="publicKey">公钥</param>
        /// <param name="fileName">文件名</param>
        /// <param name="signedHashValue">签名值</param>
        /// <returns>返回验证结果</returns>
        public static bool VerifySignature(string publicKey, string fileName, string signedHashValue)
        {
            if (!File.Exists(fileName))
            {
                // A missing file counts as a failed verification, not an error.
                return false;
            }

            FileStream fs = File.OpenRead(fileName);
            byte[] file = new byte[fs.Length];
            fs.Read(file, 0, file.Length);
            fs.Close();

            byte[] hashValue = TypeParse.HexToBytes(signedHashValue);

            return RSACrypto.VerifySignature(publicKey, file, hashValue);
        }

    }

}

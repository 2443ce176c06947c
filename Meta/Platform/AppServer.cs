/*
 * Talks to a remote app server whose base URL comes from the appserver setting. It fetches the
 * update patch for a version over plain HTTP, and gets the app catalogue and its categories
 * through RemoteHelper calls to api.ashx. Catalogue and category results are parsed from XML
 * attributes and kept in MCache under fixed keys with a lifetime argument of 60, so repeated calls
 * within that window skip the network. Failures mostly come back as empty or null results rather
 * than exceptions, and the install and update controls test for those.
 */
using System;
using System.Collections.Generic;
using Meta.Platform.ComponentModel;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Meta.Platform
{
    public class AppServer
    {
        /// <summary>
        /// Base URL shared by every call. The static constructor makes sure it ends with a slash,
        /// so relative names such as update.ashx can be appended directly.
        /// </summary>
        private static string appurl;
        static AppServer()
        {
           appurl = MetaConfig._AppSettings.Get("appserver");
           // An empty or missing setting falls back to a built-in default server.
           if (string.IsNullOrEmpty(appurl))
           {
               appurl = "http://app.vendor.example/";
           }
           if(!appurl.EndsWith("/"))
           {
               appurl+="/";
           }
        }

        /// <summary>
        /// 获取最新的更新，返回最新版本则版本编号为0
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static Patch GetUpdatePatch(string version)
        {
            // The version is formatted into the query string as given; for example, version 12
            // requests update.ashx?v=12 under appurl.
            string _url = appurl+"update.ashx?v={0}";
            try{               
                // The outer catch covers failures before a response exists, such as a URL that
                // Create rejects. Both catches return an empty Patch, so callers never get null or
                // an exception from here.
                HttpWebRequest ws = (HttpWebRequest)HttpWebRequest.Create(string.Format(_url, version));
                HttpWebResponse wp = null;
                try
                {
                    wp = (HttpWebResponse)ws.GetResponse();
                    Stream sw = wp.GetResponseStream();
                    XmlSerializer serializer = new XmlSerializer(typeof(Patch));
                    // The response body must be XML that XmlSerializer maps onto Patch; a body of
                    // another shape throws and falls to the catch below.
                    return serializer.Deserialize(sw) as Patch;
                }
                catch
                {
                    return new Patch();
                }
                finally
                {
                    // This runs on every path, including the early return of the deserialized
                    // Patch, so the response is always closed once it exists.
                    if (wp != null) wp.Close();
                }
            }
            catch
            {
                return new Patch();
            }
        }
        /// <summary>
        /// 获取更新
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Patch GetPatch(string code)
        {
            // Linear search over the cached catalogue with an exact, case-sensitive match on Code;
            // returns null when no app has that code.
            List<Patch> p = GetApps();
            foreach (Patch patch in p)
            {
                if (patch.Code == code) return patch;
            }
            return null;
        }
        public static AppClass GetAppClass(int id)
        {
            // GetClass returns null on any fetch or parse failure, so a failed lookup and an
            // unknown id both give null.
            Dictionary<int,AppClass > classes = GetClass();
            if (classes != null)
            {
                AppClass cls;
                if (classes.TryGetValue(id, out cls)) return cls;
            }
            return null;
        }
        /// <summary>
        /// 获取应用程序分类
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, AppClass> GetClass()
        {
            // A cache hit returns the stored dictionary without contacting the server.
            Dictionary<int, AppClass> classes = MCache.Get("_appclass") as Dictionary<int,AppClass>;
            if (classes == null)
            {
                ApiArgs args = new ApiArgs();
                classes =new Dictionary<int,AppClass>();
               
                args.Add("method", "getcls");
                try
                {
                    RemoteHelper helper = new RemoteHelper("API_KEY_PLACEHOLDER", "API_SECRET_PLACEHOLDER", appurl + "api.ashx");
                    string x = helper.Invoke("app", args);
                    // An empty reply is not treated as an error: the empty dictionary is cached
                    // and returned.
                    if (!string.IsNullOrEmpty(x))
                    {
                        try
                        {
                            XmlDocument doc = new XmlDocument();
                            // With no resolver, loading does not fetch external DTDs or entities.
                            doc.XmlResolver = null;
                            doc.LoadXml(x);
                            // Expects a root element named appclass whose children carry id and
                            // name attributes. A missing root or attribute throws, and the whole
                            // result becomes null.
                            XmlNodeList nodes = doc.SelectSingleNode("appclass").ChildNodes;
                            foreach (XmlNode node in nodes)
                            {
                                AppClass cls = new AppClass();
                                cls.Id = TypeParse.ToInt(node.Attributes["id"].Value);
                                cls.Name = node.Attributes["name"].Value;
                                // Categories with an empty name are skipped. A repeated id makes
                                // Add throw, which also turns the whole result into null.
                                if (!String.IsNullOrEmpty(cls.Name))
                                {
                                    classes.Add(cls.Id, cls);
                                }
                            }
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
                catch
                {
                    // Returning null here skips the cache insert, so the next call tries the
                    // server again.
                    return null;
                }
                MCache.Insert("_appclass", classes, 60);
            }
            return classes;
        }
        /// <summary>
        /// 获取应用程序
        /// </summary>
        /// <returns></returns>
        public static List<Patch> GetApps()
        {
            List<Patch> apps = MCache.Get("_apps") as List<Patch>;
            if (apps == null)
            {
                apps = new List<Patch>();                
                ApiArgs args = new ApiArgs();
                args.Add("method", "getapp");
                // Unlike in GetClass, this call has no try around it, so a failing Invoke throws
                // to the caller.
                RemoteHelper helper = new RemoteHelper("API_KEY_PLACEHOLDER", "API_SECRET_PLACEHOLDER", appurl + "api.ashx");
                string x = helper.Invoke("app", args);

                if (!string.IsNullOrEmpty(x))
                {
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(x);
                        // Each child of the apps root must carry all eleven attributes; the first
                        // missing one throws and ends the loop.
                        XmlNodeList nodes = doc.SelectSingleNode("apps").ChildNodes;
                        foreach (XmlNode node in nodes)
                        {
                            Patch p = new Patch();
                            p.Code = node.Attributes["code"].Value;
                            p.DownUrl = node.Attributes["downurl"].Value;
                            p.Version = node.Attributes["version"].Value;
                            p.Description = node.Attributes["description"].Value;
                            p.Access = node.Attributes["access"].Value;
                            p.AppClass = node.Attributes["appclass"].Value;
                            p.AppName = node.Attributes["appname"].Value;
                            p.Author = node.Attributes["author"].Value;
                            p.ImageUrl = node.Attributes["imageurl"].Value;
                            p.Postdate = node.Attributes["postdate"].Value;
                            p.Size = node.Attributes["size"].Value;
                            apps.Add(p);
                        }
                        // The cache is filled only after every node has parsed. On a parse error
                        // the catch leaves apps holding the entries read so far, and that partial
                        // list is returned without being cached.
                        MCache.Insert("_apps", apps, 60);
                    }
                    catch
                    {
                    }
                }
            }
            // An empty reply also gives an empty, uncached list, so the server is asked again on
            // the next call.
            return apps;
        }
    }
}

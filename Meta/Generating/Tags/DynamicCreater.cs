/*
 * Maps encrypted type names back to handler classes for tag requests, and produces the encrypted
 * names that pages embed. AddTrack encrypts a tag's assembly-qualified type name and registers a
 * Script carrying it. When the browser calls back, GetCallbackResult or GetPageStream decodes the
 * "key" parameter, resolves the type, creates one instance and caches it under the encrypted
 * string for later requests.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using Meta.Security;


namespace Meta.Generating.Tags
{
    /// <summary>
    /// 工具
    /// </summary>
    public class DynamicCreater
    {
        /// <summary>
        /// The same key is used by DESEncode and DESDecode; if the two differ, decoding falls
        /// through to the Base64 attempt.
        /// </summary>
        private static string key = "YOUR_DES_KEY";

        /// <summary>
        /// 生产动态内容
        /// </summary>
        public static string Generat(HttpRequest request)
        {
            return GetCallbackResult(request);
        }

        public static Stream GetPageStream(HttpRequest request)
        {
            // A request without a Referer header gets nothing.
            if (request.UrlReferrer == null)
                return null;

            string className = request["key"];

            if (string.IsNullOrEmpty(className))
                return null;

            // The cache key is the encrypted string itself, so every distinct key value resolves
            // its type once.
            IPageStream stream = MCache.Get(className) as IPageStream;

            if (stream == null)
            {
                string type = DynamicCreater.DESDecode(className);

                Type sd = System.Type.GetType(type, false, false);

                // GetType with throwOnError false returns null for an unknown name, and the type
                // must also implement IPageStream.
                if (sd == null || !typeof(IPageStream).IsAssignableFrom(sd))
                    return null;

                // CreateInstance needs a public parameterless constructor.
                stream = sd.Assembly.CreateInstance(sd.FullName) as IPageStream;

                MCache.Insert(className, stream, 30);
            }

            if (stream == null)
                return null;

            return stream.GetStream(request);
        }


        private static string GetCallbackResult(HttpRequest request)
        {
            if (request.UrlReferrer == null)
                return "";

            string tagClass = request["key"];

            if (string.IsNullOrEmpty(tagClass))
                return "";

            ICallback callback = MCache.Get(tagClass) as ICallback;

            if (callback == null)
            {
                string type = DESDecode(tagClass);


                Type sd = System.Type.GetType(type, false, false);

                // Same rules as for page streams, but the type must implement ICallback.
                if (sd == null || !typeof(ICallback).IsAssignableFrom(sd))
                    return "";


                callback = sd.Assembly.CreateInstance(sd.FullName) as ICallback;
                MCache.Insert(tagClass, callback, 30);

            }
            if (callback == null)
                return "";
            return callback.GetCallbackResult(request);
        }


        /// <summary>
        /// 解密，失败时按Base64解码
        /// </summary>
        public static string DESDecode(string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";
            // If DES decoding yields nothing, the input is tried as plain Base64. If that also
            // fails, the result is "".
            string result = DES.Decode(str, key);
            if (string.IsNullOrEmpty(result))
                result = Base64Decode(str);
            return result;
        }


        /// <summary>
        /// 加密并进行Url编码
        /// </summary>
        public static string DESEncode(string str)
        {
            string base64 = DES.Encode(str, key);
            // URL-encoded so the value survives in a query string; reading request["key"] decodes
            // it again.
            return HttpUtility.UrlEncode(base64);
        }


        /// <summary>
        /// Decode Base64
        /// </summary>
        private static string Base64Decode(string str)
        {
            try
            {
                byte[] outputb = Convert.FromBase64String(str);

                return System.Text.Encoding.Default.GetString(outputb);
            }
            catch
            {
                return "";
            }

        }


        public static void AddTrack(object tag, Template tm, string name, string q)
        {

            // Shorthand call: it posts to tag.ashx under the application path plus q, with empty
            // data, startup on and no receiving element.
            AddTrack(tag, tm, name, MContext.ApplicationPath + "/tag.ashx" + q, "", true, null);

        }


        public static void AddTrack(object tag, Template tm, string name, string url, string data, bool startup, string e)
        {
            // The encrypted name becomes the script's only key, so the generated URL ends in
            // "key=" plus that name and the data is the given string.
            string className = DynamicCreater.DESEncode(tag.GetType().AssemblyQualifiedName);

            Script track = new Script(name, new string[] { });
            track.Startup = startup;
            track.PostUrl = url;
            track.Add(className, data);
            track.ReceiveElement = e;
            tm.Track.Add(track);
        }
    }

}

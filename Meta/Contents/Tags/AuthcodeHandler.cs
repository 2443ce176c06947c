/*
 * Serves a verification-code image and checks submitted codes against it. Each request picks a
 * four-digit number, stores it in the session, and returns it as black text on a 50x20 white JPEG
 * with caching disabled. IsMatch later compares a submitted code with the stored value, ignoring
 * case. Both sides need the session, which is why the handler implements IRequiresSessionState.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace Meta.Contents.Tags
{
    /// <summary>
    /// 验证码图片 (ac.ashx): 随机码存入 Session, Auth 标签回调时由 IsMatch 核对
    /// </summary>
    public class AuthcodeHandler : IHttpHandler, IRequiresSessionState
    {
        private const string SessionKey = "authcode";

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Next(1000, 10000) excludes its upper bound, so the code runs from 1000 to 9999 and
            // always has four digits.
            string code = new Random().Next(1000, 10000).ToString();
            // Each request overwrites the stored code, so only the most recently served image
            // matches.
            context.Session[SessionKey] = code;
            context.Response.Expires = 0;
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.ContentType = "image/jpeg";
            using (Bitmap image = new Bitmap(50, 20))
            using (Graphics graphics = Graphics.FromImage(image))
            using (Font font = new Font("Arial", 12))
            using (MemoryStream ms = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawString(code, font, Brushes.Black, 2, 1);
                image.Save(ms, ImageFormat.Jpeg);
                context.Response.BinaryWrite(ms.ToArray());
            }
        }

        public static bool IsMatch(string code)
        {
            HttpContext context = HttpContext.Current;
            string saved = context == null || context.Session == null ? null : context.Session[SessionKey] as string;
            // No context, no session or no stored code means no match.
            return saved != null && string.Equals(saved, code, StringComparison.OrdinalIgnoreCase);
        }
    }
}

/*
 * Answers form posts to the API. The posted fields become ApiArgs, the server field picks a
 * service object, and the call is checked against that service's secret for the posted apikey.
 * Only then is the service's Invoke result written back as the whole response, and failures are
 * reported as short codes instead of exceptions.
 */
using System.Web;
using System.Web.SessionState;
using System.Text;
namespace Meta
{
    /// <summary>
    /// 提供快速Api接口响应
    /// </summary>
    public class ApiHandler : System.Web.IHttpHandler, IRequiresSessionState
    {
        private static string[] argKeys = new string[] { };

        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// 请求处理
        /// </summary>
        /// <param name="context"></param>
        public void ProcessRequest(HttpContext context)
        {
              ApiArgs args = new ApiArgs(context.Request.Form);
            string server = args["server"];
            string result = "";
            // -1 means no server field, -2 means the server name does not resolve to an IService,
            // and -3 means the callid or signature check failed.
            if (!string.IsNullOrEmpty(server))
            {
                IService service = Assemblies.GetAssemblie(server) as IService;
                if (service != null)
                {
                    if (args.Validate(service.SharedSecret(args.ApiKey)))
                    {
                        result = service.Invoke(args);

                    }
                    else
                    {
                        result="-3";
                    }
                }
                else
                {
                    result = "-2";
                }
            }
            else
            {
                result = "-1";
            }
            //防止出现乱码

            context.Response.Expires = 0;
            // Expires 0 and NoCache stop clients and proxies from reusing an earlier answer.
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/html";

            context.Response.Clear();
            context.Response.Write(result);
            // Response.End stops further processing of the request once the result is written.
            context.Response.End();
        }
    }
}

/*
 * Handles a posted booking form. It finds the content being booked from the request or the dynamic
 * query, then stores an Intent addressed to the content's owner, with the sender's contact
 * details. Form fields outside the known list are serialized into the intent's Fields. On success
 * without a call value, the browser is sent back to the referring page with an alert; with call,
 * the base FormTag result is returned. Failures go back one page in history and show a message.
 */
using System;

using Meta.Generating.Tags;

using System.Collections.Specialized;

using Meta.Passport;
using Meta.Contents;


namespace Meta.Member.Tags
{
    public class IttPost : FormTag
    {

        public IttPost()
            : base("")
        {

        }

        public IttPost(string expression)
            : base(expression)
        {

        }

        public IttPost(string att, string par)
            : base(att, par)
        {

        }

        private string GetResult(string s)
        {
            return "<script>window.location.href='" + System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('" + s + "');</script>";
        }

        /// <summary>
        /// Goes back one step in the browser history, then shows s in an alert.
        /// </summary>
        private string GetBack(string s)
        {
            return "<script>window.history.go(-1);alert('" + s + "');</script>";
        }

        public override string GetCallbackResult(System.Web.HttpRequest request)
        {
            try
            {
                DynamicQuery query = DynamicQuery.CreateQuery(request);

                int uid = TypeParse.ToInt(request["uid"]);
                string cid = request["cid"];
                string type = request["type"];
                int t = 0;
                string subject = "";
               

                // A negative uid falls back to the o value of the dynamic query as the owner.
                if (uid < 0)
                {
                    uid = TypeParse.ToInt(query.Get("o"));
                }

                

                // The content id comes from cid or, failing that, from the query's id value; it
                // must parse as a Guid below.
                if (string.IsNullOrEmpty(cid))
                    cid = query.Get("id");

                if (string.IsNullOrEmpty(cid))
                {
                    return GetBack("未指明预订对象！");
                }

                // A bad Guid, an unknown type or missing content all end here, where the error is
                // logged and a go-back script is returned. The content type id comes from the
                // config and the subject from the content.
                try
                {
                    Content c = Accessor.GetContent(type, new Guid(cid));
                    t = ContentConfig.GetConfig().Get(type).ID;
                    subject = c.Subject;
                }
                catch (Exception ex)
                {
                    Meta.Diagnostics.Log.WriteErrorX(ex.ToString());
                    return GetBack("预订信息不正确！");


                }

                Intent intent = new Intent();
                intent.OwnerId = uid;
                intent.UserId = Users.CurrentUser.UserId;
                intent.UserName = Users.CurrentUser.UserName;
                intent.Subject = subject;
                intent.ContentId = new Guid(cid);
                intent.ContentType = t;
                intent.CreateDate = System.DateTime.Now;
                intent.IPAddress = MContext.GetUserIP();
                intent.Flag = 0;
                // Each field is URL-decoded first and then HTML-encoded before it is stored.
                intent.Body = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.UrlDecode(request["body"]));
                
                intent.Consignee = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.UrlDecode(request["Consignee"]));
                intent.Address = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.UrlDecode(request["Address"]));
                intent.Tel = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.UrlDecode(request["tel"]));
                intent.Email = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.UrlDecode(request["Email"]));
                intent.Besttime = System.Web.HttpUtility.HtmlEncode(System.Web.HttpUtility.UrlDecode(request["Besttime"]));

                // These fields are already stored in their own properties. Every other posted form
                // key, including uid, cid, type and call, is copied into coll.
                string[] keys = new string[] { "contenttype", "subject", "body", "consignee", "address", "tel", "email", "besttime" };

                NameValueCollection coll = new NameValueCollection();
                foreach (string key in request.Form.Keys)
                {
                    if (!StringHelper.InArray(key, keys, true))
                    {
                        coll.Add(key, request.Form[key]);
                    }
                }


                intent.Fields = SerializationHelper.FormatTextProperty(coll);

                Interactions.Access(Intent.EntityCode, intent, Meta.Data.ActionType.Insert);

            }
            catch (Exception ex)
            {
                // Any later failure, such as in the insert, also goes back, with the exception
                // message encoded for the script string.
                return GetBack(System.Web.HttpUtility.JavaScriptStringEncode(ex.Message));
            }
            

            string call = request["call"];

            if (string.IsNullOrEmpty(call))
            {
                return "<script>window.location.href='" + System.Web.HttpUtility.JavaScriptStringEncode(System.Web.HttpContext.Current.Request.UrlReferrer.ToString()) + "';alert('提交成功！');</script>";
            }
            else
            {
                return base.GetCallbackResult(request);
            }
        }
    }
}

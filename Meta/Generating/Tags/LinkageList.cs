/*
 * Builds cascading drop-down lists that load through callbacks. RenderContents registers the
 * shared client script (response and send), plus a getllist function bound to this tag's type and
 * PostData, and schedules getllist on page load with the root value. It writes a hidden input that
 * collects the chosen values, wrapped in a container span unless a pid attribute is given. Each
 * callback reaches Export, which asks GetList for the top level or GetChildList for the chosen
 * value and answers with a response call carrying text:value pairs joined by ^. DynamicQuery reads
 * callback parameters, falling back to the referring page's query string.
 */
using System;
using System.Web;
using System.Collections.Specialized;
using Meta.Formatting;

namespace Meta.Generating.Tags
{
    public class LinkageList : Tag, ICallback
    {
        Script function;
        private string tagid;
        NameValueCollection postData = new NameValueCollection();
              
        public LinkageList()
        { }

        public LinkageList(string expression)
            : base(expression)
        {
        }

        public LinkageList(string att, string par)
            : base(att, par)
        {
        }

        protected virtual string GetPostPage()
        {
            // A fragment spliced into a JavaScript string: the quotes close and reopen the
            // literal, so flag, pid, sid and param are joined in the browser at call time.
            return "tag.ashx?flag='+flag+'&p='+pid+'&s='+sid+'&args='+param+'";
        }

        protected virtual Script CreateFunction()
        {
            // These parameter names must match the variables spliced into the GetPostPage URL.
            return new Script("getllist", new string[] { "flag", "sid", "pid", "param" });
        }

        /// <summary>
        /// [fun] is replaced by the registered getllist function. response ignores empty or 'none'
        /// answers; otherwise it appends a new select to the parent container, built from
        /// text:value pairs split on ^.
        /// </summary>
        static string script = @"
<script type ='text/javascript'> 
    function response(args,sid,pid,param){
       var req = args; 
       var select=document.getElementById(sid);   
       req = req.replace(/^\s+|\s+$/g,'');           
       if ( req.length==0 || req=='none') {  
           return;
       }   
       var select = document.createElement('select');
       select.id= sid;      
       select.onchange = function(){ send(pid,this.id,param)};              
       document.getElementById(pid).appendChild(select);  
       select.style.visibility='visible';  
       var arr = req.split('^');
       var i;
       for( i=0; i<arr.length;i++){
          var opt = arr[i];
          var optv = opt.split(':');
          select.options.add(new Option(optv[0],optv[1]));     
       }   
     } 
     function send(pid,id,param){
           var selectId;
           var parentId;
           var flag = document.getElementById(id).value;      
           var val = document.getElementById(pid.substr(0,pid.length-5));
           var idx = parseInt(id.charAt(id.length-1))+1;  
           var rname = id.substring(0,id.length-1);       
           selectId = rname+idx.toString(); 
           parentId = pid;
           val.value = '';     
           var i;
           for( i= 0;i< 10 ;i ++){          
              o =document.getElementById( rname + i.toString());
              if ( o!=null){
                  if ( i < idx ){
                      val.value += o.value+',';                 
                  }else
                      o.removeNode(true); 
              }
           }
           getllist(flag,selectId,parentId,param); 
     }
    [fun]
</script>";

       public NameValueCollection PostData
        {
            get { return postData; }
        }

       protected virtual void SetAttributes() { }

        /// <summary>
        /// Subclass hooks: GetList supplies the top level, GetChildList the children of a chosen
        /// value, and GetParam an extra argument sent through every callback as args. Each key
        /// becomes an option value and its entry the option text.
        /// </summary>
        protected virtual NameValueCollection GetList(string value, string param) { return null; }
        protected virtual NameValueCollection GetChildList(string value, string param) { return null; }
        protected virtual string GetParam() { return ""; }
        public override string RenderContents()
        {
            SetAttributes();
            function = CreateFunction();
            string type = DynamicCreater.DESEncode(GetType().AssemblyQualifiedName);
            string ps = "";
            foreach (string key in postData.Keys)
            {
                if (ps.Length > 0) ps += "&";
                ps += key + "=" + DynamicCreater.DESEncode(postData[key]);
            }

            string id = GetID();
            string value = this.Attributes["value"];
            string root = this.Attributes["root"];


             function.PostUrl = GetPostPage();
            function.Add(type, ps);
            // The shared script uses a fixed key, while each tag's load call uses a key that
            // includes this.ID.
            this.Template.Script.RegisterAjaxScriptInclude();
            this.Template.Script.RegisterScript("___LinkageList", script.Replace("[fun]", function.Register()));
            // The first list gets id <id>_List_1. When a list changes, send takes its last
            // character as the level. Choosing in x_List_2 builds x_List_3, writes 'v1,v2,' into
            // the hidden input and removes lists from level 3 up. Only single-digit levels below
            // 10 are scanned.
            this.Template.Script.RegisterBodyOnLoad("___LinkageList_" + this.ID, "getllist('" + root + "','" + GetID() + "_List_1','" + GetParentID() + "','"+GetParam()+"')");

            string html = "";
            // The hidden input starts with the value attribute, and the client script rewrites it
            // with the chosen values, each followed by a comma.
            html += "<input id='" + id + "' name='" + id + "'type='hidden' value='" + value + "'/>";
            // With a pid attribute no container is written, so an element with id <id>_List must
            // already exist, because response appends the selects to it.
            if (string.IsNullOrEmpty(this.Attributes["pid"]))
                html = "<span id='" + GetID() + "_List'>" + html + "</span>";
            
            return html;
            
        }

        string GetID()
        {
            // Cached, so every use within a render sees the same id. Without an ID attribute, a
            // GUID with hyphens replaced by underscores is used.
            if (string.IsNullOrEmpty(tagid))
            {
                tagid = this.Attributes["ID"];
                if (string.IsNullOrEmpty(tagid))
                {
                    tagid = System.Guid.NewGuid().ToString().Replace("-", "_");
                }
            }
            return tagid;
        }

        string GetParentID()
        {
            // The client script strips five characters from this id to find the hidden input, so
            // the suffix must stay exactly _List.
            return GetID() + "_List";
        }

        string GetHtmlText(NameValueCollection list)
        {
            // Example: keys a and b with values Alpha and Beta give 'Alpha:a^Beta:b'. A null list
            // gives empty text, which response ignores.
            string op = "";
            if (list == null) return op;
            foreach (string key in list.Keys)
            {
                if (op.Length > 0) op += "^";
                op += list[key] + ":" + key;
            }
            return op;
        }

       
        protected virtual string Export(DynamicQuery query)
        {
            // Read by name from the query string, matching GetPostPage: flag is the chosen value,
            // p the container id, s the id for the new list and args the GetParam value.
            string flag = MContext.GetQueryString("flag");
            string args = MContext.GetQueryString("args");
            string parentId = MContext.GetQueryString("p");
            string sid = MContext.GetQueryString("s");
            
            NameValueCollection list = null;
            // An empty flag, as on load without a root, asks for the top level; otherwise Export
            // asks for the children of that value.
            if (!string.IsNullOrEmpty(flag))
            {
                list=GetChildList(flag, args);
            }
            else
            {
                list=GetList("",args);
            }

            // Each value is encoded for a single-quoted JavaScript string before being placed in
            // the response call.
            string jsCode = "lormetia_fun:response('" + HttpUtility.JavaScriptStringEncode(GetHtmlText(list)) + "','" + HttpUtility.JavaScriptStringEncode(sid) + "','" + HttpUtility.JavaScriptStringEncode(parentId) + "','" + HttpUtility.JavaScriptStringEncode(args) + "')";
            return jsCode;
        }

        public string GetCallbackResult(System.Web.HttpRequest request)
        {
            return Export(new DynamicQuery(request));
        }

    }

    /// <summary>
    /// Wraps a callback request. The indexer decodes values that RenderContents encoded, while Get
    /// returns raw values and falls back to the referring page's query string.
    /// </summary>
    public class DynamicQuery
    {
        HttpRequest request;
        UrlParams referrer;

       

        public static DynamicQuery CreateQuery(HttpRequest req)
        {
            return new DynamicQuery(req);
        }

        internal DynamicQuery(HttpRequest req)
        {
            request = req;
            Uri refr = req.UrlReferrer;
            if (refr != null)
            {
                // Only the text between the first and second ? of the referrer is parsed. A
                // referrer without a query leaves referrer null until RefRequest creates an empty
                // one.
                string[] args = refr.OriginalString.Split('?');
                if (args.Length > 1)
                {
                    referrer = new UrlParams(args[1]);
                }
            }
        }

        public string Get(string key)
        {
            // The HttpRequest indexer searches query string, form, cookies and server variables.
            // Only when none has the key does the referrer supply it, and a key missing everywhere
            // yields empty text.
            object value = request[key];
            if (value == null) value = RefRequest[key];
            if (value != null) return value.ToString();
            return "";
        }


        public HttpRequest CurrentRequest
        {
            get { return request; }
        }

        public UrlParams RefRequest
        {
            get
            {
                if (referrer == null) referrer= new UrlParams("");
                return referrer;
            }
        }

        public string this[string key]
        {
            get
            {
                object value = request[key];
                // Only the current request is consulted, never the referrer, and a missing key
                // gives empty text without decoding.
                if (value != null) return DynamicCreater.DESDecode(value.ToString());
                return "";
            }
        }
    }
}

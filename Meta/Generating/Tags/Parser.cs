/*
 * Expands custom `prefix:name` markup in template text into rendered output. Parser finds tags in
 * its inner text with a balancing-group regex and builds an interpreter for each through
 * TagCreater. It orders them by Index and replaces each matched span with that interpreter's
 * Render result, so nested markup is expanded as each child renders its own inner text. Tag adds
 * the shared Template, a fallback for data, visibility and designer metadata read from
 * TagDesginConfig by runtime type name. InnerTag and DataView bind rendering to a data object,
 * while ScriptTag, ScriptDataList and DataView emit tag.ashx URLs whose callbacks render or invoke
 * members on the server.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Meta.Formatting;
using Meta.Diagnostics;

namespace Meta.Generating.Tags
{
	public abstract class Parser
	{
        /// <summary>
        /// The pattern has two alternatives: a self-closing `&lt;ns:tag attrs/&gt;`, or an opening
        /// `&lt;ns:tag attrs&gt;` whose innertext runs to the matching `&lt;/ns:tag&gt;`. The
        /// Nested balancing group pushes on each nested opening tag with the same namespace and
        /// name and pops on each close, so `&lt;a:b&gt;&lt;a:b&gt;x&lt;/a:b&gt;&lt;/a:b&gt;`
        /// matches whole rather than ending at the first close. With no close found, the text runs
        /// to the end of input (\z).
        /// </summary>
        private static readonly string _pattern =
            @"(<(?<namespace>[\w]+?):(?<tag>[\w]+)\s*(?<attribute>[^<]*?)/>)|(<(?<namespace>[\w]+?):(?<tag>[\w]+)\s*(?<attribute>[^>]*)>(?<innertext>((?<Nested><\k<namespace>:(\k<tag>>|\k<tag>\s+[^>]*>))|</\k<namespace>:\k<tag>>(?<-Nested>)|.*?)*)(</\k<namespace>:\k<tag>>|\z))";

        /// <summary>
        /// Parsed attributes of this tag; Render appends the rendered inner text to it before
        /// RenderContents runs.
        /// </summary>
        protected Attributes _attributes;
        /// <summary>
        /// Data object used for formatting; subclasses fall back to a template or a provider when
        /// it is null.
        /// </summary>
        protected object _context;
        protected string _innerText;

        /// <summary>
        /// Full matched source text of the tag; RenderChildren sets it on each child and uses it as
        /// the text to replace.
        /// </summary>
        protected string _expression = "";
        public string Expression
        {
            get { return this._expression; }
            set { this._expression = value; }
        }    
        public Parser()
        {
   			// A blank attribute set lets Attributes and AddAttribute work without a null check.
   			_attributes = new Attributes("");
        }

        public Parser(string expression) {
            _attributes = new Attributes(expression);
        }

        public Parser(string expression,string innerText) {
            _attributes = new Attributes(expression);
            _innerText = innerText;
        }

        public virtual object CurrentData
        {
            get { return _context; }
            set { _context = value; }
        }

        /// <summary>
        /// att is replaced in place with the text formatted against CurrentData; empty text or
        /// missing data leaves it unchanged.
        /// </summary>
        protected virtual void RenderAttributes(ref string att)
        {
            if (!string.IsNullOrEmpty(att) && CurrentData != null)
            {
                att = TypeFormatting.Format(CurrentData,att);
            }
        }

        protected virtual void RenderChildren(ref string innerText){
            if(string.IsNullOrEmpty(innerText)) return;
            // Singleline lets `.` in the innertext group cross line breaks, so tags spanning
            // several lines still match.
            Regex regex=new Regex(_pattern,RegexOptions.IgnoreCase|RegexOptions.Multiline|RegexOptions.Singleline);
            Match match=regex.Match(innerText);
            List<IInterpreter> list=new List<IInterpreter>();
            // Matches are scanned left to right without overlap; a tag inside another tag's
            // innertext is not matched here and is left to that child's own Render.
            while(match.Success){
                string nameSpace=match.Groups["namespace"].Value;
                string tag=match.Groups["tag"].Value;
                string inner=match.Groups["innertext"].Value;
                string att=match.Groups["attribute"].Value;
                // Attributes are formatted against this parser's data before the child is built,
                // so placeholders in them resolve in the parent's context.
                RenderAttributes(ref att);
                IInterpreter interpreter=null;
                try{
                   // A name TagCreater cannot build throws, and that match is skipped, leaving its
                   // markup unchanged in the output.
                   interpreter=new TagCreater(nameSpace+":"+tag).CreateInterpreter(att,inner);
                }
                catch
                {
                    match=match.NextMatch();
                    continue;
                }
                // Parent is set first so a Tag child picks up this parser's Template through the
                // Parent setter.
                interpreter.Parent=this;
                // The whole matched text, tags included, is what the replacement loop searches
                // for.
                interpreter.Expression=match.Value;
                // Insertion keeps the list sorted by ascending Index, and a new item goes after
                // existing ones with an equal Index, so document order holds among equals. Trace
                // with Indexes [0,2] and a new 1: at i=2, 1>=2 fails; at i=1, 1>=0 holds and it is
                // inserted at 1, giving [0,1,2]. An item smaller than all is inserted at 0 once i
                // reaches 1.
                if(list.Count==0){
                   list.Add(interpreter);
                }else{
                    for(int i=list.Count;i>0;i--){
                        if(interpreter.Index>=list[i-1].Index){
                            list.Insert(i,interpreter);
                            break;
                        }else{
                            if(i==1)list.Insert(0,interpreter);
                        }
                    }
                }
                match=match.NextMatch();
            }
            // Children render in Index order, so a Context tag (Index 999999) is replaced after
            // siblings with lower Index. Replace swaps every occurrence of the matched text, so an
            // identical tag written twice gets the first one's output in both places.
            foreach(IInterpreter tager  in list){
                innerText=innerText.Replace(tager.Expression,tager.Render());
            }
            for(int i=0;i<list.Count;i++){
                list[i]=null;
            }
            list=null;
        }

        /// <summary>
        /// 渲染全部内容(标签内嵌套的标签全部被替换了)
        /// </summary>
        public virtual string Render(){
            // The steps run in order: child tags are expanded, then Contexts.ReplaceForPrefix
            // handles "@"-prefixed items against this parser, then the result is appended to the
            // attributes, and only then RenderContents builds the output. With empty inner text
            // only RenderContents runs.
            if(!string.IsNullOrEmpty(_innerText)){
                RenderChildren(ref _innerText);
                _innerText=Contexts.ReplaceForPrefix("@",_innerText,this);
                _attributes.AppendInner(_innerText);
            }
            return RenderContents();
        }

        /// <summary>
        /// 得到标签的内容文本
        /// </summary>
        public virtual string RenderContents(){
            // The base output is the inner text as Render left it after expansion.
            return _innerText;
        }

        public Attributes Attributes
        {
            get { return _attributes; }
        }

        public void AddAttribute(string name,string value)
        {
            this.Attributes.Add(name,value);
        }
	}

    public abstract class Tag : Parser, IInterpreter,IDesgin
    {
        /// <summary>
        /// Template shared with the parent; set by the Parent setter or created lazily by the
        /// Template getter.
        /// </summary>
        protected Template template;
        private object parent;

        /// <summary>
        /// Designer metadata cached by GetTagDesgin after the first lookup.
        /// </summary>
        private TagDesgin desgin;

        public Tag() { }

        public Tag(string expression)
            : base(expression)
        {

        }

        public Tag(string expression, string inner)
            : base(expression, inner)
        {

        }

        public override string Render()
        {
            // A hidden tag renders as the empty string, so neither its children nor its contents
            // are evaluated.
            if (Visible) return base.Render();
            return "";
        }

        public override object CurrentData
        {
            get
            {
                // With no data of its own the tag uses the template's data, so children inherit
                // the page's data by default.
                if (_context == null) { return this.Template.CurrentData; }
                else { return _context; }
            }
            set
            {
                _context = value;
            }
        }

        public virtual Template Template
        {
            get
            {
                // template is assigned before CurrentData is read: the CurrentData getter reads
                // Template when _context is null, finds the field already set and returns it
                // instead of recursing. With no own data, the new template's data is thus read
                // back from itself.
                if (template == null)
                {
                    this.template = Template.New(_expression, _innerText);
                    template.CurrentData = this.CurrentData;
                }
                return template;
            }
        }

        /// <summary>
        /// 获取标签的附庸
        /// </summary>
        public object Parent
        {
            get { return parent; }
            set
            {
                // A Tag parent shares its Template; any other parent is taken as a Template, and
                // one that is neither leaves template null so the getter creates one later.
                parent = value;
                Tag tag = parent as Tag;
                if (tag != null) { this.template = tag.Template; }
                else
                    { this.template = parent as Template; }
            }
        }

        private string keyPrefix = "";
        /// <summary>
        /// 嵌套层次的变量前缀
        /// </summary>
        public string KeyPrefix
        {
            get { return keyPrefix; }
            set { keyPrefix = value; }
        }

        public virtual string ID
        {
            get
            {
                // Empty when the ID attribute is missing or empty.
                string _id = this.Attributes["ID"];
                if (!string.IsNullOrEmpty(_id)) return _id;
                return "";
            }
        }

        /// <summary>
        /// 获取此标签的可见性
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                // Only "false" or "0", in any case, hide the tag; a missing, empty or other value
                // such as "no" leaves it visible.
                string _visible = this.Attributes["Visible"];
                if (string.IsNullOrEmpty(_visible)) return true;
                if (_visible.ToLower() == "false" || _visible.ToLower() == "0") return false;
                return true;
            }
        }

        public virtual string BeginTag {
            get
            {
                // BeginTag, EndTag and None default to the empty string; DataView uses them as
                // prefix, suffix and empty-result text.
                string tag = this.Attributes["BeginTag"];
                if (!string.IsNullOrEmpty(tag)) return tag;
                return "";
            }
        }

        public virtual string EndTag
        {
            get
            {
                string tag = this.Attributes["EndTag"];
                if (!string.IsNullOrEmpty(tag)) return tag;
                return "";
            }
        }

        public virtual string NoneText
        {
            get
            {
                string tag = this.Attributes["None"];
                if (!string.IsNullOrEmpty(tag)) return tag;
                return "";
            }
        }      

        public int Index
        {
            // Sort key used by RenderChildren; lower values are rendered and replaced first.
            get { return this.GetIndex; }
        }

        protected virtual int GetIndex
        {
            get
            {
                // Values of -1 or below become 0, so a negative index cannot sort a tag ahead of
                // ordinary ones.
                int result=this.Attributes.GetInt("index");
                if(result<=-1)return 0;
                else return result;
            }
        }

        private TagDesgin GetTagDesgin
        {
            get
            {
                // Loaded once per instance and reused by every designer property below.
                if (desgin == null)
                {
                    desgin = GetDesginer;
                }
                return desgin;
            }
        }

        protected virtual TagDesgin GetDesginer
        {
            get
            {
                // Settings are keyed by the runtime type's short name, so tag classes with the
                // same name in different namespaces share one entry.
                TagDesginConfig config = TagDesginConfig.GetConfig;
                TagDesgin d = config[this.GetType().Name];
                if (d == null)
                {
                    // With no config entry, an empty design with an empty parameter list is used,
                    // so GetTagParams and DefaulParam have a list to scan.
                    d = new TagDesgin();
                    d.Name = this.GetType().Name;                
                    d.TagParams = new System.Collections.Generic.List<TagParam>();                   
                }
                return d;
            }
        }
     
        public System.Collections.Generic.List<TagParam> GetTagParams
        {
            get {
                // Returns a new list of the non-default parameters only; the default one is
                // exposed separately by DefaulParam.
                System.Collections.Generic.List<TagParam> ps = new System.Collections.Generic.List<TagParam>();
                System.Collections.Generic.List<TagParam> tps=this.GetTagDesgin.TagParams;
                foreach (TagParam t in tps)
                {
                    if (!t.IsDefault) ps.Add(t);
                }
                return ps;
            }
        }

        public string Description
        {
            get
            {
                return this.GetTagDesgin.Description;
            }
        }

        public string ButtonImage
        {
            get
            {
                return this.GetTagDesgin.ButtonImage;
            }
        }

        public string Title
        {
            get
            {
                return this.GetTagDesgin.Title;
            }
        }

        public TagParam DefaulParam {
            get {
                // The first parameter marked IsDefault wins; with none, a blank TagParam is
                // returned rather than null.
                System.Collections.Generic.List<TagParam> ps = this.GetTagDesgin.TagParams;
                foreach (TagParam t in ps)
                {
                    if (t.IsDefault) return t;
                }
                return new TagParam();
            }
        }
    }

    public class Path : Tag
    {
        public Path(string expression)
            : base(expression)
        { }

        public Path(string expression,string inner)
            : base(expression, inner)
        { }

        //渲染自身
        public override string RenderContents()
        {
            // The src attribute is resolved by TemplateHelper, then against the application path;
            // with AbsolutePath configured, the host path is prefixed to make the URL absolute.
            string url=this.Attributes["src"];
            string result = Urls.ResolveUrl(MContext.ApplicationPath,TemplateHelper.ResolveUrl(url));
            if (GeneratConfig.GetConfig().AbsolutePath)
            {
                result = GeneratConfig.GetConfig().Hostpath + result;
            }
            return result;
        }
    }

    [Serializable]
    public class TagParam
    {
        /// <summary>
        /// Marks the default parameter, which DefaulParam returns and GetTagParams leaves out.
        /// </summary>
        private bool _default;
        private string name = "";
        private string title = "";
        private string description = "";
        private string defvalue = "";

        public TagParam() { }

        public TagParam(string n, string t, string des, string dv)
        {
            name = n;
            title = t;
            description = des;
            defvalue = dv;
        }

        /// <summary>
        /// XmlAttribute maps each property to an XML attribute of that name when XmlSerializer
        /// reads or writes the design config.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Title")]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Description")]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        [System.Xml.Serialization.XmlAttribute("DefaultValue")]
        public string DefaultValue
        {
            get { return defvalue; }
            set { defvalue = value; }
        }

        [System.Xml.Serialization.XmlAttribute("IsDefault")]
        public bool IsDefault
        {
            get { return _default; }
            set { _default = value; }
        }
    }

    [Serializable]
    public class TagDesgin
    {
        private System.Collections.Generic.List<TagParam> paras;
        private string des = "";
        private string title = "";
        private string image = "";
        /// <summary>
        /// Type name the design is looked up by in TagDesginConfig.
        /// </summary>
        private string key = "";

        public TagDesgin() { }

        [System.Xml.Serialization.XmlAttribute("Name")]
        public string Name
        {
            get { return key; }
            set { key = value; }
        }

        /// <summary>
        /// XmlArray writes the parameters as a TagParams element with one child element per item.
        /// </summary>
        [System.Xml.Serialization.XmlArray("TagParams")]
        public System.Collections.Generic.List<TagParam> TagParams
        {
            get { return paras; }
            set { paras = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Description")]
        public string Description
        {
            get { return des; }
            set { des = value; }
        }

        [System.Xml.Serialization.XmlAttribute("Title")]
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        [System.Xml.Serialization.XmlAttribute("ButtonImage")]
        public string ButtonImage
        {
            get { return image; }
            set { image = value; }
        }
    }

    public class ScriptTag : Tag, ICallback
    {
        /// <summary>
        /// Extra name/value pairs appended to the script URL's query string by RenderContents.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection postData = new System.Collections.Specialized.NameValueCollection();
        public ScriptTag(string expression)
            : base(expression)
        {

        }

        public ScriptTag(string att, string par)
            : base(att, par) { }

        /// <summary>
        /// Callback endpoint; the absolute form uses the configured site URL, the other the
        /// application path.
        /// </summary>
        protected virtual string GetPostPage()
        {
            GeneratConfig g = GeneratConfig.GetConfig();
            if (g.AbsolutePath)
            {
                return g.SiteUrl + "/tag.ashx?tag=js";
            }
            else
            {
                return MContext.ApplicationPath + "/tag.ashx?tag=js";
            }
        }

        public System.Collections.Specialized.NameValueCollection PostData
        {
            get { return postData; }
        }

        public override string RenderContents()
        {
            // The key carries this tag's assembly-qualified type name passed through
            // DynamicCreater.DESEncode, so the callback can tell which tag type to run; each
            // PostData pair follows as given.
            string postQuery = "key=" + DynamicCreater.DESEncode(this.GetType().AssemblyQualifiedName);
            foreach (string key in postData.Keys)
            {
                postQuery+="&"+key+"="+postData[key];
            }
            string page = GetPostPage();
            // GetPostPage already holds "?tag=js", so the query is joined with "&"; a page without
            // "?" gets "?" instead.
            if (page.IndexOf("?") > 0)
            {
                postQuery = "&" + postQuery;
            }
            else
            {
                postQuery = "?" + postQuery;
            }

            // With doc set, the script element is emitted inside document.write, and its closing
            // tag is written as <\/script> so an enclosing script block is not ended early by the
            // HTML parser.
            if (this.Attributes.GetBool("doc"))
            {
                return "document.write(\"<script  src='" + page + postQuery + "' type='text/javascript'><\\/script>\")";
            }
            else
            {
                return "<script  src='" + page + postQuery + "' type='text/javascript'></script>";
            }
        }

        /// <summary>
        /// The base callback produces no output; subclasses override it.
        /// </summary>
        public virtual string GetCallbackResult(System.Web.HttpRequest request)
        {
            return "";
        }

    }

    public class ScriptDataList : ScriptTag, IObjectProvider
    {
        /// <summary>
        /// Data object for the current callback, set by GetCallbackResult and handed out through
        /// GetObject.
        /// </summary>
        private object o;
        private System.Collections.Specialized.NameValueCollection postData = new System.Collections.Specialized.NameValueCollection();
        public ScriptDataList(string expression)
            : base(expression)
        {

        }

        public ScriptDataList(string att, string par)
            : base(att, par) { }

        protected override string GetPostPage()
        {
           // formatKey names the stored format the callback looks up; appending it gives, for
           // example, "/app/tag.ashx?tag=js&formatKey=news".
           string formatKey= this.Attributes["formatKey"];
            return base.GetPostPage()+"&formatKey="+formatKey;
        }    

        public override string GetCallbackResult(System.Web.HttpRequest request)
        {
            // A key with no stored format yields an empty response.
            string key = request["formatKey"];
            string str = ScriptFormat.Instance().Get(key);
            if (string.IsNullOrEmpty(str)) return "";
            // o must be set before Render, because the DataList reads its data through this
            // object's GetObject via ObjectProvider.
            o = this.CreateObject(request);
            DataList dl = new DataList("", str);
            dl.ObjectProvider = this;
            string result= dl.Render();
            // Double quotes are backslash-escaped so the output can sit inside a double-quoted
            // JavaScript string.
            result = result.Replace("\"", "\\\"");
            return result;
        }

        /// <summary>
        /// The base returns null; subclasses build the data object from the request.
        /// </summary>
        protected virtual object CreateObject(System.Web.HttpRequest request)
        {
            return null;
        }

        public object GetObject()
        {
            return o;
        }
    }

    public class Context : Tag
    {
        public Context(string expression)
            : base(expression)
        { }

        public Context(string expression, string inner)
            : base(expression, inner)
        { }

        public override string RenderContents() 
        {
            // The value is looked up by the key attribute through the shared Template.
            string key=this.Attributes["key"];
            return Contexts.GetValueByKey(this.Template,key);
        }

        protected override int GetIndex
        {
            get
            {
                // A large fixed Index makes RenderChildren replace this tag after siblings with
                // lower Index.
                return 999999;
            }
        }
    }

    /// <summary>
    /// Interpreter whose output is its own matched text, so replacing it writes the original markup
    /// back unchanged; its Index is always 0.
    /// </summary>
    public class EmptyTag : IInterpreter
    {
        protected Attributes _attributes = new Attributes("");
        private string expression = "";
 
        private Template template;

        public void AddAttribute(string name, string value)
        {
            _attributes.Add(name, value);
        }

        public Template Template
        {
            get { return template; }
            set { template = value; }
        }

        public string Render()
        {
            return this.expression;
        }

        public int Index
        {
            get {  return 0; }
        }

        public string Expression
        {
            get
            {
                return this.expression;
            }
            set
            {
                this.expression = value;
            }
        }

        private object parent;
        public object Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }
    }

    public abstract class InnerTag : Tag
    {
        /// <summary>
        /// Supplies the data object when none is set directly; created lazily from the attributes
        /// if not assigned.
        /// </summary>
        protected IObjectProvider provider;
        public InnerTag() : base("") 
        {
         
        }

        public InnerTag(string expression)
            : base(expression) { }

        public InnerTag(string expression, string inner)
            : base(expression, inner) { }

        public IObjectProvider ObjectProvider
        {
            get
            {      
                if (provider == null)
                {
                    // A default ObjectInfo provider is built from this tag's attributes on first
                    // use.
                    provider = new Meta.Portal.Tags.ObjectInfo(this._attributes);
                }
                return provider;
            }
            set
            {
                provider = value;
            }
        }

        public override object CurrentData
        {
            get
            {
                if (_context == null)
                {
                    // The provider's result is cached in _context, so GetObject is called once
                    // while it returns non-null; a null result is fetched again on the next read.
                    _context = GetProvider();
                }
                return _context;               
            }
            set
            {
                _context = value;
            }
        }

        protected virtual object GetProvider()
        {
            if (_context != null) return _context;
            return this.ObjectProvider.GetObject();
        }
        
        public override string RenderContents()
        {
            // Output is the data object's ToString, or empty when there is none.
            if (CurrentData != null)
            return CurrentData.ToString();
            return "";
        }           

        protected override void RenderChildren(ref string innerText)
        {
            try
            {
                // Data-driven formatting runs first, with FormatChildren rendering each child
                // value as a new tag; a failure is logged and the base step still runs on the
                // unchanged text, expanding any remaining tag markup.
                innerText = TypeFormatting.Format(CurrentData, innerText, new FormatInnerString(FormatChildren));
            }
            catch (Exception e)
            {
                Log.WriteErrorX(e.ToString());
            }
            base.RenderChildren(ref innerText);
        }

        protected string FormatChildren(object o, string att,string innerText)
        {
            // Called back by TypeFormatting for each child value; returns that child's rendered
            // text.
            Tag tag = CreateTag(o, att,innerText);
            return tag.Render();
        }

        public Tag CreateTag(object o, string att,string fmt)
        {
            Attributes attr = new Attributes(att);
            // A "tag" attribute names the tag type explicitly; otherwise GetTagTypeForChildObject
            // picks it for the value.
            string namespaces = attr["tag"];
            TagCreater tg=null;
            if (!string.IsNullOrEmpty(namespaces))
            {
                tg = new TagCreater(namespaces);
            }
            else { tg = new TagCreater(GetTagTypeForChildObject(o)); }
            if (string.IsNullOrEmpty(fmt))
            {
                // Without a format of its own, the child reuses this tag's inner text.
                fmt = GetDefaultChildFormat();
            }
            Tag t = tg.CreateInterpreter(att, fmt) as Tag;
            //设置数据
            t.CurrentData = o;
            // Parent is set after the data, so the child shares this tag's Template while keeping
            // its own object.
            t.Parent = this;
            return t;

        }

        protected virtual string GetDefaultChildFormat()
        {
            return _innerText;
        }

        protected virtual Type GetTagTypeForChildObject(object o)
        {
            return typeof(InnerTag);
        }
    }

    public class DataView : InnerTag, ICallback ,IPageStream
    {
        /// <summary>
        /// Format set explicitly; otherwise read lazily from the attributes.
        /// </summary>
        private string format;
        public DataView():base("")
        { }
        public DataView(string expression)
            : base(expression)
        {

        }

        public DataView(string att, string par)
            : base(att, par) { }

        public string Format
        {
            get 
            {
                // Lookup order is the explicit value, the Format attribute, then the default
                // attribute; a null at the end becomes "".
                if (string.IsNullOrEmpty(format))
                {
                    format = _attributes["Format"];
                }
                if (string.IsNullOrEmpty(format)) format = _attributes.GetDefaultAttribute;
            
                if (format != null) return format;
                return "";
            }
            set { format = value; }
        }

        public override string RenderContents()
        {
            try
            {
            
						object o=CurrentData;
                        if (o == null) return "";
                        string value=Format;                  
                        // Output is BeginTag, the format and EndTag, each formatted against the
                        // same object; the format first has tag-bearing fields turned into
                        // callback URLs.
                        string result = TypeFormatting.Format(o,BeginTag);
                        CallFieldUrlFormat(ref value);
                        result += TypeFormatting.Format(o, value);
                        result += TypeFormatting.Format(o, EndTag);
                        o = null;
                    
                    // NoneText is used only when all three pieces format to empty; a null data
                    // object already returned "" above.
                    if (string.IsNullOrEmpty(result)) result = NoneText;
                    return result;
            }
            catch (Exception ex)
            {
                // Errors become a visible message with the exception text in an HTML comment
                // instead of propagating.
                return "数据错误<!--" + ex.ToString() + "-->";
            }
        } 

        protected virtual string PostBackUrl() 
        {
            GeneratConfig g = GeneratConfig.GetConfig();
            if (g.AbsolutePath)
            {
                return g.SiteUrl + "/tag.ashx";
            }
            else
            {
               return MContext.ApplicationPath + "/tag.ashx";
            
            }
        }

        /// <summary>
        /// js and fun fields become script elements pointing at the URL; other tag values insert
        /// the bare URL.
        /// </summary>
        protected virtual string CodeFormat(string tag) {
            if (tag.ToLower() == "js" || tag.ToLower() == "fun")
                return "<script  src='{0}' type='text/javascript'></script>";
            else return "{0}";
        }

        protected void CallFieldUrlFormat(ref string format) {
            // Matches brace fields whose text begins with a CJK ideograph in U+4E00–U+9FA5, an
            // ASCII letter or an underscore, up to the first closing brace.
            string pattern = @"\{(?<value>[一-龥A-Za-z_]+?.*?)\}";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            for (Match m = r.Match(format); m.Success; m = m.NextMatch()) {
                string v = m.Groups["value"].Value;
            
                TypeFormatField field = new TypeFormatField(v);
                string tag = field.GetString("tag");
                // Only fields with a tag option are rewritten; the rest are left for
                // TypeFormatting.
                if (!string.IsNullOrEmpty(tag))
                {
                    string url = this.PostBackUrl();
                    if (url.Length > 1)
                    {
                        if (url.IndexOf("?") > 0) url += "&";
                        else
                        {
                            url += "?";
                        }
                    }
                    // The URL names this view's encoded type and the member to call as get,
                    // followed by the field's parameters, e.g. tag.ashx?key=…&get=Files&….
                    url += "key=" + DynamicCreater.DESEncode(this.GetType().AssemblyQualifiedName) + "&get=" + field.Name;
                    foreach (string key in field.Parameters)
                    {
                        url += "&" + key + "=" + field.Parameters[key];
                    }
                    string code = string.Format(CodeFormat(tag), url);
                    // Every occurrence of the placeholder is replaced; matching continues over the
                    // original string, since the Match was taken before the replacement.
                    format = format.Replace(m.Value, code);
                }
            }
        }

        public virtual string GetCallbackResult(System.Web.HttpRequest request) {
            string res = "";
            //获取序列化对象
            string get = request.QueryString["get"];
            // Without a get value there is nothing to render.
            if (string.IsNullOrEmpty(get)) return "";
            object o = CreateInstance(request, out res);
            // CreateInstance can return text: "get:" followed by a name redirects to that member,
            // and any other non-empty text is sent back as the response.
            if (!string.IsNullOrEmpty(res)) {
                if (res.Length > 4 && res.StartsWith("get:")) {
                    get = res.Substring(4);
                } else {
                    return res;
                }
            }
            int length = TypeParse.ToInt(request["l"]);
            string radom = request["r"];
            string noneText = request["n"];
            string beginTextTitle = request["t"];
            // Builds a format field from the request. Trace: get=Title, l=20, n=none, t empty
            // gives "{Title,l='20' n='none'}". r is added only when l, n or t is also present.
            string att = "{" + get;
            if (length > 0 || !string.IsNullOrEmpty(noneText) || !string.IsNullOrEmpty(beginTextTitle)) {
                att += ",";
                if (length > 0) {
                    att += "l='" + length + "'";
                }
                if (!string.IsNullOrEmpty(noneText)) {
                    att += " n='" + noneText + "'";
                }
                if (!string.IsNullOrEmpty(radom)) {
                    att += " r='" + radom + "'";
                }
                if (!string.IsNullOrEmpty(beginTextTitle)) {
                    att += " t='" + beginTextTitle + "'";
                }
            }
            att += "}";
            // For fun the raw formatted text is returned; otherwise it is wrapped in
            // document.write, with JavaScriptStringEncode making it a valid JavaScript string.
            if (request["tag"] == "fun") {
                return TypeFormatting.Format(o, att);
            } else {
                return "document.write(\"" + System.Web.HttpUtility.JavaScriptStringEncode(TypeFormatting.Format(o, att)) + "\")";
            }
        }

        /// <summary>
        /// The base makes no instance; subclasses build one from the request and may set result.
        /// </summary>
        protected virtual object CreateInstance(System.Web.HttpRequest request, out string result)
        {
            result = "";
            return null;
        }

        public System.IO.Stream GetStream(System.Web.HttpRequest request) {
            string get = request["get"];
            // Returns null when get is missing, no instance is made, or the named member does not
            // return a Stream, so only Stream-returning members are invoked here.
            if (string.IsNullOrEmpty(get)) return null;
            string res;
            object o = CreateInstance(request, out res);
            if (o == null || !ReturnsStream(o.GetType(), get)) return null;
            return this.Invok(o, get) as System.IO.Stream;
        }

        private static bool ReturnsStream(Type t, string method) {
            // method must have the form name_args, and name is the text before the first
            // underscore. The result is true only when at least one public instance method of that
            // name exists, ignoring case, and every such overload returns a Stream type.
            Match m = Regex.Match(method, @"(?<fun>[^_]+?)_(?<params>.*)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (!m.Success) return false;
            string fun = m.Groups["fun"].Value;
            bool found = false;
            foreach (System.Reflection.MethodInfo mi in t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)) {
                if (!string.Equals(mi.Name, fun, StringComparison.OrdinalIgnoreCase)) continue;
                if (!typeof(System.IO.Stream).IsAssignableFrom(mi.ReturnType)) return false;
                found = true;
            }
            return found;
        }

        protected virtual object Invok(object o, string method) {
            string pattern = @"(?<fun>[^_]+?)_(?<params>.*)";
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            Match m = r.Match(method);
            if (m.Success) {
                Type t = o.GetType();
                string fun = m.Groups["fun"].Value;
                string values = m.Groups["params"].Value;
                // Arguments are split on '_' with empty parts dropped, then '-' in each becomes
                // '_'. Trace: "Load_a-b_3" calls Load with "a_b" and "3"; "Load_" calls Load with
                // no arguments; a name without an underscore does not match and returns null.
                object[] args = values.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < args.Length; i++) {
                    args[i] = args[i].ToString().Replace("-", "_");
                }
                try {
                    // The member is bound by name ignoring case with string arguments; any failure
                    // is logged and null is returned.
                    return t.InvokeMember(fun, System.Reflection.BindingFlags.Instance |
                   System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.IgnoreCase |
                     System.Reflection.BindingFlags.InvokeMethod, null, o, args);
                } catch (Exception e) {
                    Log.WriteErrorX(e.ToString());
                }
            }
            return null;
        }

        protected override Type GetTagTypeForChildObject(object o) {
            // Lists get a DataList child and any other value a DataView.
            if (TypeInfo.IsList(o)) {
                return typeof(DataList);
            } else {
                return typeof(DataView);
            }
        }
    }

    public class JavaScript : Tag
    {
        public JavaScript(string expression)
            : base(expression)
        { }

        public JavaScript(string att,string par)
            : base(att,par)
        { }

        public override string RenderContents()
        {    
            // Contents are unused; Render builds the whole output.
            return "";
        }

        public override string Render()
        {
            // Render replaces the base flow, so Visible and inner text play no part here.
            string path="";
            GeneratConfig g = GeneratConfig.GetConfig();
            if (g.AbsolutePath)
            {
                path = g.SiteUrl + "/";
            }
            else
            {
                path = MContext.ApplicationPath + "/";
            
            }
            // A base path of just "/" is replaced by nothing, so the resource URL is used as
            // returned; src selects the embedded script named Meta.Generating.JavaScript.{src}.js.
            string url = (path == "/" ? "" : path) + ResourceLoader.GetWebResourceUrl(GetType(), "Meta.Generating.JavaScript." + this.Attributes["src"] + ".js");
            return "<script type='text/javascript' src='" + url + "'></script>";
        }
    }
}

using System;
using Meta.Generating.Tags;
using System.Text.RegularExpressions;
using Meta.Licenses;
using Meta.Formatting;
using System.ComponentModel;
using Meta.Diagnostics;

namespace Meta.Generating
{
	/// <summary>
	/// 吉普赛模板是专门设计解决页面输出的功能
	/// </summary>
	public sealed class Template : Meta.Generating.Tags.Parser
    ,IDisposable
	{
        private bool isValid;
        private MetaLicense license;
        private string outputText;
        /// <summary>
        /// Any failure while checking the license, reading the file or reading configuration
        /// surfaces as an MException naming the file.
        /// </summary>
        public Template(string fileUrl) {
            try {
                License licensecon;
                isValid = LicenseManager.IsValid(typeof(MetaLicense), this, out licensecon);
                license = licensecon as MetaLicense;                
                _innerText = Generating.IO.GetTextFile(fileUrl);
                LoadDefinedSet();
                head = new HtmlHead(this);
                GeneratConfig g = GeneratConfig.GetConfig();
                if(g.AbsolutePath)_attributes.Add("baseurl",g.SiteUrl);
                else
                {
                    _attributes.Add("baseurl",MContext.ApplicationPath);
                }
            }
            catch
            {
                throw new MException("Error reading template[" + fileUrl + "]!");
            }
        }

        /// <summary>
        /// Used for templates created by tags: there is no license check or file read, and the
        /// given inner text is taken as it is.
        /// </summary>
        private Template(string atts,string innerText):base(atts)
        {
            LoadDefinedSet();
            head = new HtmlHead(this);
            GeneratConfig g = GeneratConfig.GetConfig();
            if (g.AbsolutePath) _attributes.Add("baseurl", g.SiteUrl);
            else
            {
                _attributes.Add("baseurl", MContext.ApplicationPath);
            }
            _innerText = innerText;
        }

        internal static Template New(string atts, string innerText) {
            return new Template(atts,  innerText);
        }

        private bool hasMorePages = false;      
        public bool HasMorePages {
            get { return hasMorePages; }
            set { hasMorePages = value; }
        }

        private int pageIndex = 1;
        public int PageIndex {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        private ScriptManager script = new ScriptManager();
        public ScriptManager Script
        {
            get { return script; }
            internal set { script = value; }
        }

        private HtmlHead head;
        public HtmlHead Head
        {
            get { return head; }
            internal set { head= value; }
        }

        private ViewState state = new ViewState();
        public ViewState ViewState
        {
            get { return state; }
            internal set { state = value; }
        }

        private AjaxScript track=new AjaxScript();
        public AjaxScript Track
        {
            get { return track; }
            internal set { track = value; }
        }       

        /// <summary>
        /// 读取Templates.Defined中的配置
        /// </summary>
        private void LoadDefinedSet()
        {      
            foreach (string key in Defined.DefinedSet.Keys)
            {            
                _attributes.Add(key,Defined.DefinedSet[key]);
            }
        }

        public override string Render()
        {
            // outputText starts each time from a copy of _innerText, so the template source stays
            // intact and Render can be repeated.
            hasMorePages = false;
            outputText = _innerText;
            // '#' keys are replaced before tags are parsed, so tag attributes and bodies can
            // contain them.
            outputText = Contexts.ReplaceForPrefix("#", outputText, this);
            RenderChildren(ref outputText);
            return RenderContents();
        }

        public override string RenderContents()
        {
            outputText = Contexts.ReplaceForPrefix("@", outputText, this);
            outputText = TypeFormatting.Format(CurrentData, outputText);
            this.outputText = Contexts.Replace(outputText,this);
            Track.Register(this);
            if (!isValid)
                Copyright.TitleCopyright(ref outputText);    
            // The || short-circuits, so license is read only after validation has succeeded.
            if (!isValid || license.LicenseType!=LicenseType.Registered)
                Copyright.CreateTime(ref outputText);     
            this.ViewState.Write(ref outputText, "</body>");        
            this.Script.Write(ref outputText, "</html>");
            Head.Write(ref outputText);
            CopyrightInfo.Write(ref outputText);
            this.Optimize(ref outputText);
            return outputText;
        }

        private void Optimize(ref string textHtml)
        {
            // Drops whitespace-only lines in CRLF text: in 'a\r\n   \r\nb' the run '\n   \r' is
            // removed, leaving 'a\r\nb'. The second pattern turns '>  <' into '><'.
            textHtml = Regex.Replace(textHtml, "\n[\\s| ]*?\r", "");
            textHtml = Regex.Replace(textHtml, ">[ ]+?<", "><");
        }

        public bool Save(string filePath)
        {
            string path = filePath;
            try
            {
                // A path that does not start with '~' is made application-relative; an empty path
                // throws IndexOutOfRangeException here.
                if (filePath[0] != '~') path = "~/" + filePath;
            }
            catch (Exception e) { throw e;  }
            // Writes the text from the last Render; before any Render it is null.
            return Generating.IO.SaveFile(path, this.outputText);
        }

        #region IDisposable 成员

        /// <summary>
        /// Clears the text, helpers, attributes and data; head and license keep their references.
        /// </summary>
        public void Dispose()
        {
            this.outputText = null;
            _innerText = null;
            script = null;
            state = null;
            track = null;
            _attributes = null;
            _context = null;
        }

        #endregion
    }
}

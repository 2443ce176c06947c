using System;
using Attributes = Meta.Generating.Tags.Attributes;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using Meta.Portal.Tags;

namespace Meta.Portal
{
    /// <summary>
    /// 模板对象,是个解释器
    /// </summary>
    [LicenseProvider(typeof(MetaLicenseProvider))]
    public class Template
    {
        #region 变量
        /// <summary>
        /// Include hands this same instance to child templates, so scripts registered anywhere in
        /// the tree are written once, by the top template.
        /// </summary>
        private ScriptManager script = new ScriptManager();
        private ViewState state = new ViewState();
        private TemplateTracks track = new TemplateTracks();
        private bool isValid;
        private MetaLicense license;
        /// <summary>
        /// Starts at 1, and Pagination reads it as the current page.
        /// </summary>
        private int pageIndex = 1;
        private string tempLateText;
        /// <summary>
        /// This is the unparsed source. Each Parse resets the working text from it, so repeated
        /// calls never render output that was already rendered.
        /// </summary>
        private string _tempLateText;
        private bool topTemplate = true;
        protected internal bool TopTemplate { get { return topTemplate; } set { topTemplate = value; } }
        private bool canSave;
        private bool hasMorePages;

        public bool CanSave { get { return canSave; } }
        
        public bool HasMorePages
        {
            get { return hasMorePages; }
            set { hasMorePages = value; }
        }

        /// <summary>
        /// 第几页,从1开始
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        /// <summary>
        /// 模版html文本
        /// </summary>
        public string TempLateText
        {
            get { return this.tempLateText; }
        }

        private Attributes _attributes;
        public Attributes Attributes { get { return _attributes; } }

        /// <summary>
        /// 脚本管理器
        /// </summary>
        public Meta.Portal.Tags.ScriptManager Script { get { return script; } internal set { script = value; } }
        /// <summary>
        /// 视图状态管理器
        /// </summary>
        public Meta.Portal.ViewState ViewState { get { return state; } internal set { state = value; } }
        /// <summary>
        /// 页面统计
        /// </summary>
        public Meta.Portal.TemplateTracks Track { get { return track; } internal set { track = value; } }
        #endregion

        /// <summary>
        /// 创建模版
        /// </summary>
        /// <param name="fileText">文本内容</param>
        public Template(string fileText, bool update)
        {
            License license;
            isValid = LicenseManager.IsValid(typeof(Template), this, out license);

            this.license = license as MetaLicense;
            // Only this constructor lets the caller forbid Save; the file constructor always
            // allows it.
            canSave = update;
            tempLateText = fileText;
            _tempLateText = tempLateText;
            _attributes = new Attributes("");
        }

        public Template(string fileUrl)
        {
            try
            {
                License license;
                isValid = LicenseManager.IsValid(typeof(Template), this, out license);
                this.license = license as MetaLicense;
                this.tempLateText = IO.GetTextFile(fileUrl);
                this._tempLateText = tempLateText;
                canSave = true;
                _attributes = new Attributes("");
            }
            catch
            {
                // Any failure in the license check or the file read surfaces as this exception,
                // which names fileUrl.
                throw new Exception("读取模版错误[" + fileUrl + "]!");
            }           
        }

        /// <summary>
        /// 解析模版中的标签
        /// </summary>
        public virtual string Parse()
        {
            //默认没有更多页
            hasMorePages = false;
            tempLateText = _tempLateText;

            //创建一个regex对象
            Regex regex = new Regex(_pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            //开始匹配
            Match match = regex.Match(tempLateText);
            //开始依次访问所有匹配
            List<IInterpreter> list = new List<IInterpreter>();

            while (match.Success)
            {
                //分离出标签前缀
                string tagprefix = match.Groups["namespace"].Value;
                //分离出标签名
                string tagname = match.Groups["tag"].Value;
                //分离出标签文本
                string text = match.Groups["key"].Value;
                //分离出属性
                string attribute = match.Groups["attribute"].Value;

                // The creater is chosen by "prefix:name" and gets the attribute text and the inner
                // text separately.
                IInterpretCreater creater = new TagCreater(tagprefix + ":" + tagname);
                IInterpreter tag = creater.CreateInterpreter(attribute, text);

                tag.Template = this;
                tag.Expression = match.Value;

                if (list.Count == 0)
                    list.Add(tag);
                else
                {
                    // A backward scan inserts by Index, so the list stays sorted and tags with
                    // equal Index keep document order. For example, indices [0, 5] plus a new 3
                    // give [0, 3, 5], and a second 3 goes after the first. Pagination's default of
                    // 999 makes it render after tags with index 0.
                    for (int i = list.Count; i > 0; i--)
                    {
                        if (tag.Index >= list[i - 1].Index)
                        {
                            list.Insert(i, tag);
                            break;
                        }
                        else if (i == 1)
                            list.Insert(0, tag);
                    }
                }

                //继续匹配
                match = match.NextMatch();
            }

            foreach (IInterpreter tag in list)
            {
                // Replace changes every occurrence, so two identical tag texts are both filled
                // from the first render, and the later duplicate finds nothing left to replace.
                tempLateText = tempLateText.Replace(tag.Expression, tag.Render());
            }

            if (TopTemplate)
            {
                // Fills [@...] markers from the template attributes, and only after every tag has
                // rendered.
                tempLateText = Variables.Replace(tempLateText, _attributes);

                //统计
                Track.Register(this);

                //当试用软件或没有取消版权信息时加上版权信息
                if (!isValid || !license.RemoveCopyright)
                    Copyright.Write(ref tempLateText);
                //视图状态
                ViewState.Write(ref tempLateText, "</body>");
                //写入脚本
                script.Write(ref tempLateText, "</body>");
                CopyrightInfo.Write(ref tempLateText);
            }
            return tempLateText;
        }

        /// <summary>
        /// 解析模版
        /// </summary>
        public virtual string Parse(IInterpretCreater[] creaters)
        {
            string original = _tempLateText;
            bool top = topTemplate;
            int n = 0;
            try
            {
                foreach (IInterpretCreater creater in creaters)
                {
                    //只在最后一次解析时写入版权、视图状态和脚本
                    topTemplate = top && ++n == creaters.Length;
                    this.Parse(creater);
                    // This pass's output becomes the source for the next pass.
                    _tempLateText = tempLateText;
                }
            }
            finally
            {
                // Restoring the source and the flag lets a later Parse start from the original
                // text. An empty array leaves tempLateText as the last result.
                _tempLateText = original;
                topTemplate = top;
            }
            return tempLateText;
        }

        public virtual string Parse(IInterpretCreater[] creaters, bool definitionReplace)
        {
            this.Parse(creaters);
            if(definitionReplace)
                this.tempLateText = Variables.Replace(this.tempLateText, _attributes);
            return tempLateText;
        }

        public virtual string Parse(IInterpretCreater creater, bool definitionReplace)
        {
            this.Parse(creater);
            if (definitionReplace)
                this.tempLateText = Variables.Replace(this.tempLateText, _attributes);
            return tempLateText;
        }

        /// <summary>
        /// 解器模版
        /// </summary>
        /// <param name="creater">标签接口</param>
        public virtual string Parse(IInterpretCreater creater)
        {
            //默认没有更多页
            hasMorePages = false;
            tempLateText = _tempLateText;

            //创建一个regex对象
            Regex regex = new Regex(_pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            //开始匹配
            Match match = regex.Match(tempLateText);
            //开始依次访问所有匹配
            List<IInterpreter> list = new List<IInterpreter>();

            while (match.Success)
            {
                //分离出标签前缀
                string tagprefix = match.Groups["nmspace"].Value;
                //分离出标签名
                string tagname = match.Groups["tag"].Value;
                //分离出标签文本
                string text = match.Groups["key"].Value;
                //分离出属性
                string attribute = match.Groups["attribute"].Value;
                
                // This overload hands the creater the whole matched element text rather than
                // separate attribute and inner text.
                IInterpreter tag = creater.CreateInterpreter(match.Value);

                tag.Template = this;
                tag.Expression = match.Value;

                if (list.Count == 0)
                    list.Add(tag);
                else
                {
                    for (int i = list.Count; i > 0; i--)
                    {
                        if (tag.Index >= list[i - 1].Index)
                        {
                            list.Insert(i, tag);
                            break;
                        }
                        else if (i == 1)
                            list.Insert(0, tag);
                    }
                }

                //继续匹配
                match = match.NextMatch();
            }

            foreach (IInterpreter tag in list)
            {
                tempLateText = tempLateText.Replace(tag.Expression, tag.Render());
            }

            // No variable filling happens on this path; the overloads taking definitionReplace add
            // it afterwards.
            if (TopTemplate)
            {
                //统计
                Track.Register(this);

                //当试用软件或没有取消版权信息时加上版权信息
                if (!isValid || !license.RemoveCopyright)
                    Copyright.Write(ref tempLateText);
          
                //视图状态
                ViewState.Write(ref tempLateText, "</body>");
                //写入脚本
                script.Write(ref tempLateText, "</body>");
                CopyrightInfo.Write(ref tempLateText);
            }
            return tempLateText;
        }

        /// <summary>
        /// 保存到文本
        /// </summary>
        public virtual bool Save(string filePath)
        {
            if (!this.canSave)
                return false;
            string path = filePath;
            try
            {
                // "pages/a.htm" becomes "~/pages/a.htm", while an empty path throws
                // IndexOutOfRangeException.
                if (filePath[0] != '~')
                    path = "~/" + filePath;
            }
            catch(Exception ex)
            {
                throw ex;
            }
            // Saves the latest working text: the output of the last Parse, or the source if Parse
            // has not run.
            return IO.SaveFile(path, tempLateText);
        }

        /// <summary>
        /// The named groups are numbered 1 to 4 in order, so \1 and \2 require the closing tag to
        /// repeat the same prefix and name. Lazy matching with Singleline ends at the first
        /// matching close tag, even across lines. Matches never overlap, so a tag nested in another
        /// stays inside the outer key text. For example, &lt;my:list src="a"&gt;x&lt;/my:list&gt;
        /// gives prefix my, tag list, attribute src="a" and key x.
        /// </summary>
        private static string _pattern = @"<(?<namespace>[\w]+?):(?<tag>[\w]+?)\s*(?<attribute>[^>]*)>(?<key>.*?)</\1:\2>";
    }
}

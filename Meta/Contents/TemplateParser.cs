/*
 * Renders a template string as a Tag. The constructor seeds the attributes with every predefined
 * value. Render replaces "#"-prefixed context variables, then the remaining context variables,
 * then renders child tags, and finally calls RenderContents. RenderContents replaces "@"-prefixed
 * variables and applies TypeFormatting against CurrentData. Format wraps this whole sequence for
 * one data object and then strips HTML comments from the result.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using Meta.Generating.Tags;
using Meta.Data;
using Meta.Passport;
using Meta.Formatting;



namespace Meta.Contents
{
    using Meta.Generating;

    /// <summary>
    /// 模板解析
    /// </summary>
    public class TemplateParser:Tag
    {
        /// <summary>
        /// 初始化模板类
        /// </summary>
        /// <param name="format"></param>
        public TemplateParser(string format)
        {
            // The raw template text; Render starts from it each time.
            this._innerText = format;

            //添加默认预定义值
            foreach (String key in Meta.Generating.Defined.DefinedSet.Keys)
            {
                this._attributes.Add(key, Meta.Generating.Defined.DefinedSet[key]);
            }
        }

        private string outputText;

        /// <summary>
        /// 渲染模板将模板标签替换成值
        /// </summary>
        /// <returns></returns>
        public override string Render()
        {
            outputText = this._innerText;

            //通过#替换为环境变量中的值
            outputText = Contexts.ReplaceForPrefix("#", this.outputText, Template);
            // These replacements run before child tags render, while "@" values are filled only
            // afterwards in RenderContents.
            outputText = Contexts.Replace(this.outputText, Template);

            this.RenderChildren(ref outputText);

            return this.RenderContents();
        }

       
        /// <summary>
        /// 将模板进行渲染
        /// </summary>
        /// <returns></returns>
        public override string RenderContents()
        {
            //通过@替换为环境变量中的值
            outputText = Contexts.ReplaceForPrefix("@", this.outputText, Template);
            // Formats the text against CurrentData, which Format sets before rendering.
            outputText = TypeFormatting.Format(CurrentData, this.outputText);
           
           
            return outputText;
          
        }


        /// <summary>
        /// 将模板按指定数据渲染并去除注释
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="state"></param>
        public static string Format(string temp, object state)
        {
            TemplateParser tp = new TemplateParser(temp);

            // Must be set before Render, since RenderContents reads it.
            tp.CurrentData = state;

            string outs = tp.Render();

            if (!string.IsNullOrEmpty(outs))
            {
                // A lazy match with Singleline removes each comment on its own, even across lines:
                // "a<!--x-->b<!--y-->" becomes "ab".
                outs = System.Text.RegularExpressions.Regex.Replace(outs, "<!--.*?-->", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Singleline);
                outs = outs.Trim();
            }

            return outs;
        }

       
    }
}

/*
 * Base for portal tags: subclasses supply ToHtmlText, and Render wraps it. The constructor that
 * takes inner text first swaps each nested namespaced tag for a numbered placeholder, so the
 * Attributes parser sees only plain text. Render puts the nested tags back into the output and,
 * when there were any, parses the result again as a child of the owning Template. Design-time data
 * such as title, description and parameters comes lazily from TagDesginConfig, keyed by the
 * concrete class name.
 */
using System;
using Attributes = Meta.Generating.Tags.Attributes;
using IDesgin = Meta.Generating.Tags.IDesgin;
using TagParam = Meta.Generating.Tags.TagParam;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using System.Collections.Specialized;

using Meta.Web;
using Meta;
using Meta.Web.Configuration;

namespace Meta.Portal.Tags
{
	public abstract class Tag : IInterpreter, IDesgin
	{
        /// <summary>
        /// Maps placeholder keys to the original nested tag text; only ClearTag fills it.
        /// </summary>
        NameValueCollection innerTags = new NameValueCollection();
        protected Attributes _attributes;

        public abstract string ToHtmlText();
       
		public Tag()
		{
			_attributes = new Attributes("");
		}
        public Tag(string expression)
        {
            _attributes = new Attributes(expression);
        }
        public Tag(string expression,string inner)
        {
            _attributes = new Attributes(expression,ClearTag(inner));
        }

        protected virtual string ClearTag(string exp)
        {
            if (string.IsNullOrEmpty(exp)) return exp;
            // Matches <ns:tag attrs>body</ns:tag>. The back-references require the closing tag to
            // repeat the same prefix and name, and the lazy body stops at the first such close.
            string pattern = @"<(?<namespace>[\w]+?):(?<tag>[\w]+?)\s*(?<attribute>[^>]*)>(?<key>.*?)</\1:\2>";

            Regex re = new Regex(pattern,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            int i = 0;
            for (Match m = re.Match(exp); m.Success; m = m.NextMatch())
            {
                string val = m.Value;
               
                // Two nested tags, for example, become '@######0' and '@######1' in the text.
                innerTags.Add("@######" + i.ToString(), val);
                
                exp = exp.Replace(val, "@######" + i.ToString());
                i++;
            }

            return exp;
            
        }

        Template template;
        public Attributes Attributes
        {
            get
            {
                return _attributes;
            }
        }
        public void AddAttribute(string name, string value)
        {
            this.Attributes.Add(name, value);
        }
        public Template Template
        {
            get
            {
                return template;
            }
            set
            {
                template = value;
            }
        }
        public virtual bool InnerTag
        {
            get
            {
                return innerTags.Count > 0;
            }
        }
        public virtual string BeginTag
        {
            get
            {
                string s = this.Attributes["BeginTag"];
                if (!string.IsNullOrEmpty(s)) return s;
                return "";
            }
        }
        public virtual string EndTag
        {
            get
            {
                string s = this.Attributes["EndTag"];
                if (!string.IsNullOrEmpty(s)) return s;
                return "";
            }
        }

        
        public string Render()
        {
            string s = ToHtmlText();
            // Placeholders are restored from the last one down, so '@######10' is replaced before
            // '@######1', which would otherwise match its first characters.
            for (int k = innerTags.Count - 1; k >= 0; k--)
            {
                s = s.Replace(innerTags.GetKey(k), innerTags[k]);
            }
            // Nested tags are only text at this point, so the output is parsed by a child
            // Template. The child shares the parent's Script, ViewState, Track, PageIndex and
            // attributes, so Template must be set on any tag built with nested content.
            if (InnerTag)
            {
                Template t = new Template(s, false);
                t.TopTemplate = false;
                t.Script = this.Template.Script;
                t.ViewState = this.Template.ViewState;
                t.Track = this.Template.Track;
                t.PageIndex = this.Template.PageIndex;
                foreach (string key in this.Template.Attributes.Keys)
                {
                    t.Attributes.Add(key, this.Template.Attributes[key]);
                }
                s = t.Parse();
            }
            
            return s;

        }
		
		//tag index
        public int Index
        {
            get
            {
                return GetIndex; 
            }
        }
        protected virtual int GetIndex
        {
            get
            {
                int i = this.Attributes.GetInt("index");
                // A missing or negative index counts as 0, and subclasses may pick another
                // default.
                if (i <= -1) return 0;
                return i;
            }
        }

        string expression;
        public string Expression
        {
            get
            {
                return expression;
            }
            set
            {
                expression = value;
            }
        }

        TagDesgin desgin;
        private TagDesgin GetTagDesgin
        {
            get
            {
                
                // Looked up once per tag instance and cached.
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
                TagDesginConfig config = TagDesginConfig.GetConfig;
                TagDesgin design = config[this.GetType().Name];
                // A tag with no configuration gets an empty design named after its class, with no
                // parameters.
                if (design == null)
                {
                    design = new TagDesgin();
                    design.Name = this.GetType().Name;
                    design.TagParams = new List<TagParam>();
                }
                return design;

            }
        }

        public List<TagParam> GetTagParams
        {
            get
            {
                List<TagParam> pars = new List<TagParam>();
                List<TagParam> __pars = GetTagDesgin.TagParams;

                foreach (TagParam par in __pars)
                {
                    // The default parameter is left out here and exposed through DefaulParam
                    // instead.
                    if (!par.IsDefault)
                        pars.Add(par);
                }

                return pars;
            }
        }

        public string Description
        {
            get
            {

                return GetTagDesgin.Description;
            }
        }

        public string ButtonImage
        {
            get
            {

                return GetTagDesgin.ButtonImage;
            }
        }

        public string Title
        {
            get
            {
                return GetTagDesgin.Title;
            }
        }

        public TagParam DefaulParam
        {
            get
            {
                List<TagParam> ps = GetTagDesgin.TagParams;

                foreach (TagParam p in ps)
                {
                    if (p.IsDefault)
                        return p;
                }
                // With no default parameter, an empty TagParam is returned rather than null.
                return new TagParam();        
            }
        }
    }


}

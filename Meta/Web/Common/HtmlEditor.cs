/*
 * Wraps the FreeTextBox editor so that a form can treat it as a generic value control: Value maps
 * to Text, and GetControl hands back the editor itself. At PreRender, Configure applies fixed
 * defaults and builds five toolbars in a set order, reading the ViewState-backed Insert* flags at
 * that moment. It then registers two global script functions that reach this editor on the client
 * through FTB_API and its ClientID. The toolbar builders are virtual and share AddItems, and
 * RenderTabStyles writes CSS whose class names are tied to ClientID.
 */
using System;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web.Configuration;
using Meta;
using FreeTextBoxControls;


namespace Meta.Web.Common
{
	/// <summary>
	/// FreeTextBox editor whose toolbars are rebuilt from the Insert* flags on every PreRender,
	/// exposed through IValue as its HTML text.
	/// </summary>
	public class HtmlEditor : FreeTextBoxControls.FreeTextBox, IValue
    {
        /// <summary>
        /// Accepts its argument and discards it, since nothing in this class reads a parameter.
        /// </summary>
        public void SetParam(object o) { }
        #region Properties
        /// <summary>
        /// Only Rows and Columns read and write these two fields, and nothing else here uses them,
        /// so setting them has no effect on the rendered size, which Configure takes from Width and
        /// Height.
        /// </summary>
        private int _rows;
        private int _columns;
        /// <summary>
        /// Stays null until StyleName is first read or assigned.
        /// </summary>
        private string _styleName;
        /// <summary>
        /// Emits a global FTBClientText() that returns this editor's HTML. It is registered under a
        /// fixed key, so on a page with several editors only the first one registered is read. The
        /// tripled braces escape to literal braces in AppendFormat.
        /// </summary>
        protected string RenderClientTextScript()
        {
            StringBuilder output = new StringBuilder();
            output.AppendFormat("<script type=\"text/javascript\">{0}", Environment.NewLine);
            output.AppendFormat("function FTBClientText() {{{0}", Environment.NewLine);
            // {0} is the ClientID used as the FTB_API key and {1} is a newline, so the function
            // returns this specific editor's HTML.
            output.AppendFormat("return FTB_API['{0}'].GetHtml(); {1} ", this.ClientID, Environment.NewLine);
            output.AppendFormat("}}{0}", Environment.NewLine);
            output.Append("</script>");
            return output.ToString();
        }

        /// <summary>
        /// Returns the call expression as plain text, for other code to embed in its own script. It
        /// only works once OnPreRender has registered the FTBClientText block.
        /// </summary>
        public string GetClientSideMethod
        {
            get { return "FTBClientText()";}
        }

        public virtual int Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                _rows = value;
            }
        }

        public virtual int Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                _columns = value;
            }
        }

        /// <summary>
        /// Gets or sets the style name of this HtmlEditor  
        /// </summary>
        public virtual string StyleName
        {
            get
            {
                // On the first read the default is stored in the field, so later reads return the
                // same string without going through the setter.
                if (_styleName == null)
                {
                    _styleName = "Office2003";
                }
                return _styleName;
            }
            set
            {
                _styleName = value; ;
                // Parsed case-insensitively into the toolbar style; an unknown name throws. The
                // getter's "Office2003" default is not applied to the style unless assigned.
                ToolbarStyleConfiguration = (ToolbarStyleConfiguration)Enum.Parse(typeof(ToolbarStyleConfiguration), value, true);
            }
        }


        /// <summary>
        /// Evaluated against the current request's context on every read, so the answer can differ
        /// from one request to the next.
        /// </summary>
        public virtual bool IsRichTextCapable
        {
            get
            {
                return IsRichCapable(Context);
            }
        }


        /// <summary>
        /// 是否可以插入图片库中的图片
        /// </summary>
        public bool InsertImageFromGallery
        {
            get
            {
                // A flag stored in ViewState survives postbacks. An unset flag reads as false, so
                // the gallery button stays hidden unless this is turned on.
                object obj = ViewState["InsertImageFromGallery"];
                return (obj != null ? (bool)obj : false);
            }
            set
            {
                ViewState["InsertImageFromGallery"] = value;
            }
        }

        public bool InsertFlashAndAVI
        {
            get
            {
                object obj = ViewState["InsertFlashAndAVI"];
                // Unlike the other Insert* flags, this one defaults to true when unset.
                return (obj != null ? (bool)obj : true);
            }
            set
            {
                ViewState["InsertFlashAndAVI"] = value;
            }
        }



        public bool InsertAttachment
        {
            get
            {
                // Defaults to false, so the attachment button appears only when this is explicitly
                // set.
                object obj = ViewState["InsertAttachment"];
                return (obj != null ? (bool)obj : false);
            }
            set
            {
                ViewState["InsertAttachment"] = value;
            }
        }


        public bool InsertSmileyDropDownList
        {
            get
            {
                // Read in FirstBar, so it has to be set before PreRender to affect the current
                // render.
                object obj = ViewState["InsertSmileyDropDownList"];
                return (obj != null ? (bool)obj : false);
            }
            set
            {
                ViewState["InsertSmileyDropDownList"] = value;
            }
        }
 

        public ToolbarStyleConfiguration ButtonSet
        {
            // Passes straight through to the base ButtonSet and keeps no state of its own.
            set 
            {
                base.ButtonSet = value;
            }
            get 
            {
                return base.ButtonSet;
            }

        }

         
         

        #endregion

        #region 设置该控件的具体属性
        /// <summary>
        /// Called from OnPreRender, so the flags and sizes must be set before then. Width and
        /// Height fall back to 400px only when empty, and the language follows the current user.
        /// </summary>
        public void Configure()
        {
            if (this.Height.IsEmpty)
            {
                this.Height = Unit.Pixel(400);
            }
            if (this.Width.IsEmpty)
            {
                this.Width = Unit.Pixel(400);
            }
            // With all three resources set to external files, the images and scripts are loaded
            // from SupportFolder, set below to ~/FreeTextBox3/.
            this.ButtonImagesLocation = ResourceLocation.ExternalFile;
            this.ToolbarImagesLocation = ResourceLocation.ExternalFile;
            this.JavaScriptLocation = ResourceLocation.ExternalFile;
            this.BreakMode = BreakMode.Paragraph;
            // When false, the editor uses the Toolbars collection that CreateToolBars fills rather
            // than building toolbars from a layout string.
            this.AutoGenerateToolbarsFromString = false;
            this.GutterBackColor = System.Drawing.Color.Transparent;
            this.BackColor = System.Drawing.Color.Transparent;
            this.ToolbarBackColor = System.Drawing.Color.Transparent;
            this.FormatHtmlTagsToXhtml = false;
            this.SupportFolder = "~/FreeTextBox3/";
            // The Insert* flags are read at this call, so changing them after PreRender has no
            // effect on this render.
            CreateToolBars();
            // The language is taken from the current user on each request, so two users can see
            // the same editor in different languages.
            string lang = MContext.Current.User.Language;
            Language = lang;
        }

        #endregion

        #region 创建工具栏
        protected virtual void CreateToolBars()
        {
            // Clearing first keeps repeated calls from duplicating toolbars. The add order is the
            // display order.
            Toolbars.Clear();
            Toolbars.Add(EditToolBar());
            Toolbars.Add(ThirdToolBar());
            Toolbars.Add(TableToolBar());
            Toolbars.Add(SecondToolBar());
            Toolbars.Add(FirstBar());
        }

        protected virtual Toolbar TableToolBar()
        {
            Toolbar tb = new Toolbar();
            // The seven table commands sit in a single group with no separators.
            AddItems(tb, false, 
                new InsertTable(),
                new InsertTableRowBefore(),
                new InsertTableRowAfter(),
                new DeleteTableRow(),
                new InsertTableColumnBefore(),
                new InsertTableColumnAfter(),
                new DeleteTableColumn()
                );
            return tb;
        }

        protected virtual Toolbar EditToolBar()
        {
            Toolbar tb = new Toolbar();
            // Produces Cut Copy Paste SelectAll | Print Preview | Undo Redo, with a separator
            // before each later group.
            AddItems(tb, false, new Cut(), new Copy(), new Paste(), new SelectAll());
            AddItems(tb, true, new Print(), new Preview());
            AddItems(tb, true, new Undo(), new Redo());
             return tb; 
        }

        protected virtual Toolbar FirstBar()
        {
            Toolbar tb = new Toolbar();
            AddItems(tb, false,
                new ParagraphMenu(),
                new FontSizesMenu(),
                new FontFacesMenu(),
                new FontForeColorsMenu(),
                new FontBackColorsMenu(),
                new SymbolsMenu()
                );

            // The smiley list is appended after the menus, with no separator.
            if (InsertSmileyDropDownList)
            {
                tb.Items.Add(new InsertSmileyDropDownList());
            }
  

            return tb;
           
        }



        protected virtual Toolbar SecondToolBar()
        {
            Toolbar tb = new Toolbar();
            // Each later call with sep true starts a new group, so this toolbar shows six groups:
            // alignment, text style, scripts, colours, indentation and lists, then cleanup.
            AddItems(tb, false, new JustifyLeft(), new JustifyRight(), new JustifyCenter(), new JustifyFull());
            AddItems(tb, true, new Bold(), new Italic(), new Underline(), new StrikeThrough());
            AddItems(tb, true, new SuperScript(), new SubScript());
            AddItems(tb, true, new FontForeColorPicker(), new FontBackColorPicker());
            AddItems(tb, true, new Indent(), new Outdent(), 
                new FreeTextBoxControls.BulletedList(),
                new NumberedList()
            );
            AddItems(tb, true, new RemoveFormat(),new WordClean(), new EditStyle());
            return tb;
        }

        protected virtual Toolbar ThirdToolBar()
        {
            Toolbar tb = new Toolbar();
            AddItems(tb, false, new InsertImage(), new CreateLink(), new Unlink(),
                new InsertDate(), new InsertTime(), new InsertRule());

            // Inserts the literal "[##page##]" marker, which is what the saved HTML holds at each
            // break.
            ToolbarButton tbb = new ToolbarButton("插入分页符", "", "Insertpage");
            // CommandIdentifier names the command, and ScriptBlock holds the client code that runs
            // when the button is clicked.
            tbb.CommandIdentifier = "Insertpage";
            tbb.ScriptBlock = InsertpageScript();
            AddItems(tb, false, tbb);

            // This flag defaults to true, so the Flash and video buttons appear unless the flag is
            // set to false.
            if (InsertFlashAndAVI)
            {
                ToolbarButton flash = new ToolbarButton("插入Flash", "", "insertflash");
                flash.CommandIdentifier = "insertFlash";
                // These scripts call methods on the client-side editor object this.ftb. The button
                // only does something if the client script defines InsertFlash.
                flash.ScriptBlock = "this.ftb.InsertFlash();";

                ToolbarButton avi = new ToolbarButton("插入视频", "", "insertavi");
                avi.CommandIdentifier = "insertAVI";
                avi.ScriptBlock = "this.ftb.InsertAVI();";
                AddItems(tb, false, flash, avi);
            }
            if (InsertAttachment)
            {
                ToolbarButton attachment = new ToolbarButton("插入附件", "", "Insertattachment");
                attachment.CommandIdentifier = "Insertattachment";
                attachment.ScriptBlock = "this.ftb.InsertAttachment();";
                AddItems(tb, false, attachment);
            }
            if (InsertImageFromGallery)
            {
                // When enabled, the gallery button is always the last item on this toolbar.
                AddItems(tb, false, new InsertImageFromGallery());
            }
            return tb;            
        }
        /// <summary>
        /// When sep is true, a separator is added before the items rather than between them.
        /// </summary>
        protected void AddItems(Toolbar tb, bool sep, params ToolbarItem[] items)
        {
            // Example: calling AddItems(tb, true, a, b) on a toolbar holding [x] leaves [x,
            // separator, a, b]. With sep false it leaves [x, a, b].
            if (sep)
            {
                tb.Items.Add(new ToolbarSeparator());
            }
            foreach (ToolbarItem ti in items)
            {
                tb.Items.Add(ti);
            }
        }

        protected string InsertpageScript()
        {
            // Returns JavaScript source rather than HTML. The single quotes mark the marker as a
            // JS string literal inside the button's script.
            return "this.ftb.InsertHtml('[##page##]')";
        }
        #endregion

        #region 重写OnPreRender方法
        /// <summary>
        /// Defines a global InsertText(text) that inserts HTML into this editor. Its fixed key
        /// means only the first editor on a page gets it.
        /// </summary>
        protected string RenderScript()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("<script language=\"JavaScript\">");
            strBuilder.Append("function InsertText(textToInsert) {");
            // This editor's ClientID is written into the function body, so InsertText always
            // targets the editor that registered it.
            strBuilder.AppendFormat("FTB_API['{0}'].InsertHtml(textToInsert);", this.ClientID);
            strBuilder.Append("} </script>");
            return strBuilder.ToString();

        }
        protected override void OnPreRender(EventArgs e)
        {
            // Configure runs before base.OnPreRender so the toolbars and settings exist when the
            // base prepares its output.
            Configure();
            base.OnPreRender(e);
            // Both blocks are registered during PreRender and after the base has prepared its
            // output, so they are in place before the page renders.
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "InsertText", RenderScript());

            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "FTB_ClientText", RenderClientTextScript());
            
        }
#endregion 



        /// <summary>
        /// Every class name is prefixed with ClientID so several editors keep separate styles. The
        /// ancestor area is hidden when ShowTagPath is false.
        /// </summary>
        protected override void RenderTabStyles(HtmlTextWriter writer) {
			// The CSS is written on every render, and ShowTagPath is read at that point, so a
			// change made before rendering takes effect. _StartTabOn is always display:none.
			writer.WriteLine(
				"\r\n\t\t\t." + ClientID +
				"_StartTabOn {\r\n\t\t\t\tdisplay: none;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_StartTabOff {\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_TabOffRight {\r\n\t\t\t\tfont: 8pt MS Sans Serif;\r\n\t\t\t\tpadding: 1px 5px;\r\n\t\t\t\tborder: 0px;\r\n\t\t\t\tbackground-color: #fff;\r\n\t\t\t\tcursor: hand;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_TabOffRight:hover {\r\n\t\t\t\tborder: solid 1px #666666;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_TabOffLeft {\r\n\t\t\t\tfont: 8pt MS Sans Serif;\r\n\t\t\t\tpadding: 1px 5px;\r\n\t\t\t\tborder: 0px;\r\n\t\t\t\tbackground-color: #fff;\r\n\t\t\t\tcursor: hand;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_EndTab {\r\n\t\t\t\tfont: 10pt MS Sans Serif;\r\n\t\t\t\twidth: 100%;\r\n\t\t\t\tpadding: 1px;\r\n\t\t\t\tborder: 0px;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_TabOn {\r\n\t\t\t\tfont: 8pt MS Sans Serif;\r\n\t\t\t\tpadding: 1px 5px;\r\n\t\t\t\tborder: solid 1px #666666;\r\n\t\t\t\tbackground-color: #E5E5E5;\r\n\t\t\t\tcursor: default;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_AncestorArea {\r\n\t\t\t\t" + (ShowTagPath ? "" : "display:none;") +
				"\r\n\t\t\t\tmargin-left: 4px;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_AncestorArea a {\r\n\t\t\t\tpadding: 1px;\r\n\t\t\t\tmargin-left: 2px;\r\n\t\t\t\tmargin-right: 2px;\r\n\t\t\t\tborder: 1px solid #808080;\t\r\n\t\t\t\tcolor: #000;\r\n\t\t\t\tfont-family: arial;\r\n\t\t\t\tfont-size: 11px;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_AncestorArea a:link, ." + ClientID +
				"_AncestorArea a:visited, ." + ClientID +
				"_AncestorArea a:active {\r\n\t\t\t\tbackground-color: transparent;\r\n\t\t\t\ttext-decoration: none;\r\n\t\t\t}\r\n\t\t\t." + ClientID +
				"_AncestorArea a:hover {\r\n\t\t\t\ttext-decoration: none;\r\n\t\t\t\tbackground-color: #316AC5;\r\n\t\t\t\tborder: 1px solid #fff;\r\n\t\t\t\tcolor:#fff;\r\n\t\t\t}\r\n\t\t\t");
		} 

        #region IValue 成员

        public System.Web.UI.Control GetControl()
        {
            // Returning the editor itself lets a container place or inspect it as an ordinary
            // control.
            return this;
        }

        public object Value
        {
            get
            {
                // Returns Text unchanged. After Value is set to null it reads back as an empty
                // string, not null.
                return Text;
            }
            set
            {
                // Null becomes an empty string.
                Text = (value == null) ? "" : value.ToString();
            }
        }

        #endregion
    }
}

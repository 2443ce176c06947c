// Stand-in for the FreeTextBox rich-text editor control (namespace FreeTextBoxControls), which no package
// registry serves. It holds only the members that Meta.Web.Common (HtmlEditor, InsertSmileyDropDownList,
// FTBImageGallery) and FendeVo.Publishing (TagEditor, its drop-downs) call: the editor renders a plain
// <textarea> that posts its HTML back as Text; toolbars are kept as a list and not drawn; the image gallery
// lists and uploads images of one folder.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace FreeTextBoxControls
{
    public enum ToolbarStyleConfiguration { Office2000, OfficeXP, Office2003, OfficeMac, NotSet }
    public enum ResourceLocation { InternalResource, ExternalFile, NotSet }
    public enum BreakMode { Paragraph, LineBreak }

    public class FreeTextBox : WebControl, IPostBackDataHandler
    {
        private readonly List<Toolbar> toolbars = new List<Toolbar>();

        public string Text
        {
            get { object o = ViewState["Text"]; return o == null ? "" : (string)o; }
            set { ViewState["Text"] = value; }
        }
        public List<Toolbar> Toolbars { get { return toolbars; } }
        public ToolbarStyleConfiguration ToolbarStyleConfiguration { get; set; }
        public ToolbarStyleConfiguration ButtonSet { get; set; }
        public ResourceLocation ButtonImagesLocation { get; set; }
        public ResourceLocation ToolbarImagesLocation { get; set; }
        public ResourceLocation JavaScriptLocation { get; set; }
        public BreakMode BreakMode { get; set; }
        public bool AutoGenerateToolbarsFromString { get; set; }
        public Color GutterBackColor { get; set; }
        public Color ToolbarBackColor { get; set; }
        public bool FormatHtmlTagsToXhtml { get; set; }
        public string SupportFolder { get; set; }
        public string Language { get; set; }
        public bool ShowTagPath { get; set; }

        /// <summary>
        /// Always false in this stub, whatever the browser. The FreeTextBox library decides from
        /// the requesting browser whether its rich editor can run.
        /// </summary>
        public static bool IsRichCapable(HttpContext context)
        {
            return false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected virtual void RenderTabStyles(HtmlTextWriter writer) { }

        /// <summary>
        /// Only the size is rendered here. The toolbar, style, image-location and language settings
        /// above are stored but have no effect, while the library's control draws its editor from
        /// them.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (!Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
            if (!Height.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            writer.WriteEncodedText(Text);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Text) return false;
            Text = posted;
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }

    public class ToolbarItem
    {
        public string Title { get; set; }
        public string CommandIdentifier { get; set; }
        public string ScriptBlock { get; set; }
    }

    public class ToolbarButton : ToolbarItem
    {
        public string ButtonImage { get; set; }
        public ToolbarButton() { }
        public ToolbarButton(string title, string buttonImage) : this(title, "", buttonImage) { }
        public ToolbarButton(string title, string commandIdentifier, string buttonImage)
        {
            Title = title; CommandIdentifier = commandIdentifier; ButtonImage = buttonImage;
        }
    }

    public class ToolbarSeparator : ToolbarItem { }

    public class ToolbarListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public ToolbarListItem(string text, string value) { Text = text; Value = value; }
    }

    public class ToolbarDropDownList : ToolbarItem
    {
        private readonly List<ToolbarListItem> items = new List<ToolbarListItem>();
        public List<ToolbarListItem> Items { get { return items; } }
        public ToolbarDropDownList(string title) { Title = title; }
    }

    public class Toolbar
    {
        private readonly List<ToolbarItem> items = new List<ToolbarItem>();
        public List<ToolbarItem> Items { get { return items; } }
    }

    public class Cut : ToolbarButton { } public class Copy : ToolbarButton { } public class Paste : ToolbarButton { }
    public class SelectAll : ToolbarButton { } public class Print : ToolbarButton { } public class Preview : ToolbarButton { }
    public class Undo : ToolbarButton { } public class Redo : ToolbarButton { } public class InsertTable : ToolbarButton { }
    public class InsertTableRowBefore : ToolbarButton { } public class InsertTableRowAfter : ToolbarButton { }
    public class DeleteTableRow : ToolbarButton { } public class InsertTableColumnBefore : ToolbarButton { }
    public class InsertTableColumnAfter : ToolbarButton { } public class DeleteTableColumn : ToolbarButton { }
    public class ParagraphMenu : ToolbarButton { } public class FontSizesMenu : ToolbarButton { }
    public class FontFacesMenu : ToolbarButton { } public class FontForeColorsMenu : ToolbarButton { }
    public class FontBackColorsMenu : ToolbarButton { } public class SymbolsMenu : ToolbarButton { }
    public class JustifyLeft : ToolbarButton { } public class JustifyRight : ToolbarButton { }
    public class JustifyCenter : ToolbarButton { } public class JustifyFull : ToolbarButton { }
    public class Bold : ToolbarButton { } public class Italic : ToolbarButton { } public class Underline : ToolbarButton { }
    public class StrikeThrough : ToolbarButton { } public class SuperScript : ToolbarButton { }
    public class SubScript : ToolbarButton { } public class FontForeColorPicker : ToolbarButton { }
    public class FontBackColorPicker : ToolbarButton { } public class Indent : ToolbarButton { }
    public class Outdent : ToolbarButton { } public class BulletedList : ToolbarButton { }
    public class NumberedList : ToolbarButton { } public class RemoveFormat : ToolbarButton { }
    public class WordClean : ToolbarButton { } public class EditStyle : ToolbarButton { }
    public class InsertImage : ToolbarButton { } public class CreateLink : ToolbarButton { } public class Unlink : ToolbarButton { }
    public class InsertDate : ToolbarButton { } public class InsertTime : ToolbarButton { } public class InsertRule : ToolbarButton { }
    public class InsertImageFromGallery : ToolbarButton { }

    /// <summary>
    /// Lists the images of CurrentImagesFolder and saves a posted file there on the postback "UploadImage".
    /// </summary>
    public class ImageGallery : Control, IPostBackEventHandler
    {
        protected HtmlInputFile inputFile = new HtmlInputFile();

        public string CurrentImagesFolder
        {
            get { object o = ViewState["CurrentImagesFolder"]; return o == null ? "~/upload" : (string)o; }
            set { ViewState["CurrentImagesFolder"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            inputFile.ID = "inputFile";
            Controls.Add(inputFile);
        }

        public virtual void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == "UploadImage" && inputFile.PostedFile != null && inputFile.PostedFile.ContentLength > 0)
                inputFile.PostedFile.SaveAs(Page.Server.MapPath(CurrentImagesFolder + "/" + Path.GetFileName(inputFile.PostedFile.FileName)));
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div>Image Gallery");
            string folder = Page.Server.MapPath(CurrentImagesFolder);
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            if (files.Length == 0) writer.Write("<div>There are no images:</div>");
            foreach (string f in files)
                writer.Write("<img src=\"" + HttpUtility.HtmlAttributeEncode(ResolveUrl(CurrentImagesFolder + "/" + Path.GetFileName(f))) + "\" />");
            inputFile.RenderControl(writer);
            writer.Write("<input type=\"button\" value=\"Upload\" onclick=\"" + Page.ClientScript.GetPostBackEventReference(this, "UploadImage") + "\" /></div>");
        }
    }
}

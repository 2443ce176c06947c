/*
 * Edits the site's watermark, thumbnail and upload settings held in SiteConfig.
 * AttachChildControls runs the access check, finds the form controls and loads the current
 * settings. The settings are copied into the form only on the first request, so posted edits are
 * not overwritten. btOk_Click copies the form back into the same config object, parsing numbers
 * with fallbacks, saves it through ConfigManager and shows a prompt.
 */
using Meta.Contents;
using Meta.Controls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Meta.Web.UI
{
	public class WatermarkSetting : BaseTemplateControl
	{
		private Button btOk;
		private RadioButtonList wstu;
		private RadioButtonList wpos;
		private TextBox wimage;
		private TextBox wtext;
		private TextBox wfont;
		private TextBox wsize;
		private TextBox wtran;
		private TextBox watermarkColor;
		private CheckBox createThumbnail;
		private TextBox thumbnailWidth;
		private TextBox thumbnailHeight;
		private TextBox filepath;
		private TextBox filelink;
		private TextBox filetypes; 
		private Watermarks set;
		private SiteConfig sett;

		public WatermarkSetting()
        {
			FileUrl = UIUtils.ResolveControlUrl("watermark.ascx");
        }

		protected override void AttachChildControls()
		{
			Meta.Passport.Permissions.AccessCheck(9002, 2);
			btOk		= FindControl("btOk") as Button;
			wstu		= FindControl("wstu") as RadioButtonList;
			wpos		= FindControl("wpos") as RadioButtonList;
			wimage		= FindControl("wimage") as TextBox;
			wtext		= FindControl("wtext") as TextBox;
			wfont		= FindControl("wfont") as TextBox;
			wsize		= FindControl("wsize") as TextBox;
			wsize		= FindControl("wsize") as TextBox;
			wtran		= FindControl("wtran") as TextBox;
			watermarkColor 	= FindControl("watermarkColor") as TextBox;
			createThumbnail	= FindControl("createThumbnail") as CheckBox;
			thumbnailHeight	= FindControl("thumbnailHeight") as TextBox;
			thumbnailWidth	= FindControl("thumbnailWidth") as TextBox;
			filepath		= FindControl("filepath") as TextBox;
			filelink		= FindControl("filelink") as TextBox;
			filetypes		= FindControl("filetypes") as TextBox;
			// When set, changing the watermark type calls the named client function with the
			// selected value. The name is kept in ViewState, so a value set on an earlier request
			// still applies.
			if(!string.IsNullOrEmpty(OnChangeJs))
				wstu.Attributes.Add("onchange",OnChangeJs+"(this.value)");
			// Loaded on every request; btOk_Click writes into this same object before saving it.
			sett = SiteConfig.GetConfig();
			btOk.Click +=new EventHandler(btOk_Click);
 
			set = new Watermarks();

			if(!Page.IsPostBack)
			{
				wstu.SelectedValue	= sett.WatermarkType.ToString();
				// WatermarkStatus is stored 1-based while SelectedIndex is 0-based: status 3
				// selects index 2, and btOk_Click adds 1 back.
				wpos.SelectedIndex	= sett.WatermarkStatus-1;
				wimage.Text	= sett.WatermarkPic;
				wtext.Text	= sett.WatermarkText;
				wfont.Text	= sett.WatermarkFontName;
				wsize.Text	= sett.WatermarkFontSize.ToString();
				wtran.Text	= sett.WatermarkTransparency.ToString();
				watermarkColor.Text	= sett.WatermarkColor;
				createThumbnail.Checked= sett.CreateThumbnail;
				thumbnailWidth.Text= sett.ThumbnailWidth.ToString();
				thumbnailHeight.Text= sett.ThumbnailHeight.ToString();
				filelink.Text	= sett.FilesLink;
				filepath.Text	= sett.UploadfilesPath;
				filetypes.Text	= sett.Filetypes;
			}
			
			SiteMap.AddNode(GetLang("Picture", " setting"));
		}
		/// <summary>
		/// js method callback when user state change
		/// </summary>
		public string OnChangeJs
		{
			get
			{
				object obj = ViewState["OnChangeJs"];
				// Returns an empty string when nothing is stored, which turns off the onchange
				// attribute.
				return obj == null ? "" : (string)obj;
			}
			set { ViewState["OnChangeJs"] = value; }
		}

		void btOk_Click(object sender, EventArgs e)
		{
			sett.WatermarkType			= int.Parse(wstu.SelectedValue);
			sett.WatermarkStatus		= wpos.SelectedIndex+1;
			sett.WatermarkPic			= wimage.Text;
			sett.WatermarkText			= wtext.Text;
			sett.WatermarkFontName		= wfont.Text;
			// Transparency passes 5 as the fallback to TypeParse.ToInt, and the thumbnail sizes
			// pass 0.
			sett.WatermarkTransparency	= TypeParse.ToInt(wtran.Text,5);
			sett.WatermarkColor			= watermarkColor.Text;
			try
			{
				// Any parse failure, such as empty text or "abc", sets the font size to 8.
				sett.WatermarkFontSize		= int.Parse(wsize.Text);
			}
			catch
			{
				sett.WatermarkFontSize = 8;
			}
			sett.CreateThumbnail = createThumbnail.Checked;
			sett.ThumbnailWidth = TypeParse.ToInt(thumbnailWidth.Text, 0);
			sett.ThumbnailHeight = TypeParse.ToInt(thumbnailHeight.Text, 0);
			sett.FilesLink = filelink.Text;
			sett.UploadfilesPath = filepath.Text;
			sett.Filetypes = filetypes.Text;
			ConfigManager.SaveConfig(sett);
            // Passing 100 (not below 5) shows the prompt without any history navigation, and the
            // script is written directly into the response.
            DivDialog.ShowDialog("设置成功!",100);
		}
	}
}

/*
 * Describes the download content type for the configuration system: where its types live, its code
 * and ID, its editor control, and one admin menu entry that opens sort management for downloads.
 */
using Meta.Web.Common;
using FendeVo.Configuration;

namespace FendeVo.Downloads
{
    /// <summary>
    /// Registe 的摘要说明
    /// </summary>
    public class Register:IRegister
    {
        public
        object RegisteConfiguration
        {
            // Builds a new ContentType on every read, so callers never share an instance through
            // this property.
            get
            {
                # region Downloads
                ContentType download = new ContentType();
                download.Assembly = "FendeVo.Downloads";
                download.Namespace = "FendeVo.Downloads";
                download.Code = "Download";
                download.ContentMenu = new CommandItemCollection();
                CommandItem newContentMenu = new CommandItem();
                newContentMenu.Text = "$Download";
                newContentMenu.Url = "~/admin/managesort.aspx?code=download";
                download.ContentMenu.Add(newContentMenu);
                download.Controls = "downloadEditor.ascx";
                download.Name = "$download";
                download.ID = 1003;
                # endregion
                return download;
            }
        }
    }
}

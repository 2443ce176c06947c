/*
 * A Literal whose Text is replaced, just before rendering, by the contents of a file under the web
 * application. The file is named by the FileName virtual path and decoded with the CodeName
 * encoding, which is utf-8 by default. GetStringFromFile maps the path on the server and creates
 * the folder and an empty file when they are missing, so a new path renders as empty text. It is
 * static and can be called apart from the control while an HttpContext is current.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Drawing;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.IO;
using System.Web;
using System.Drawing.Design;
using System.Web.UI.Design;

namespace Meta.Controls
{
    [ToolboxBitmap(typeof(IncludeControl), "Resource.Control.bmp")]
    [ToolboxData("<{0}:IncludeControl runat=server></{0}:IncludeControl>")]
    public class IncludeControl : Literal
    {
        #region Field

        [DefaultValue(""), PersistenceMode(PersistenceMode.Attribute), Category("Appearance"), Editor(typeof(UrlEditor), typeof(UITypeEditor))]
        public string FileName
        {
            get
            {
                object value = this.ViewState["FileName"];
                if (value != null)
                {
                    return (string)value;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                this.ViewState["FileName"] = value;
            }
        }

        [DefaultValue("utf-8"), PersistenceMode(PersistenceMode.Attribute), Category("Appearance")]
        public string CodeName
        {
            get
            {
                object value = this.ViewState["CodeName"];
                if (value != null)
                {
                    return (string)value;
                }
                else
                {
                    return "utf-8";
                }
            }
            set
            {
                this.ViewState["CodeName"] = value;
            }
        }

        #endregion

        #region Method

        protected override void OnPreRender(EventArgs e)
        {
            // Design mode is skipped because there is no HttpContext there for MapPath.
            if (!string.IsNullOrEmpty(FileName) && !DesignMode)
            {
                Text = GetStringFromFile(FileName,CodeName);
            }
            base.OnPreRender(e);
        }

        public static string GetStringFromFile(string fileName, string codeName)
        {
            // A null or empty encoding name falls back to utf-8. An unknown name makes GetEncoding
            // throw here, before the try block.
            if (string.IsNullOrEmpty(codeName))
            {
                codeName = "utf-8";
            }
            Encoding code = Encoding.GetEncoding(codeName);
            string filePath = HttpContext.Current.Server.MapPath(fileName);
            // The folder is found by removing the file name from the mapped path. For example,
            // C:\site\inc\top.htm gives C:\site\inc\.
            string path = filePath.Replace(System.IO.Path.GetFileName(filePath), "");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (!File.Exists(filePath))
            {
                // Close releases the handle from File.Create right away, so the StreamReader below
                // can open the file.
                File.Create(filePath).Close();
            }
            StreamReader stream = null;
            try
            {
                stream = new StreamReader(filePath, code);
                return stream.ReadToEnd();
            }
            catch (Exception ex)
            {
                // If the read fails, the exception message is returned and becomes the rendered
                // text.
                return ex.Message;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        #endregion
    }
}

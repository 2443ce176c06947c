/*
 * Image whose IValue value is just a file name. Reading the value strips the folder from ImageUrl.
 * Writing a bare name prefixes it with the Path folder, so a stored value rebuilds the same URL as
 * long as Path is unchanged.
 */
using System;
using System.Web.UI.WebControls;
using System.IO;

namespace Meta.Controls
{
    public class MetaImage : Image, IValue
    {
        public string Path
        {
            get
            {
                var d = ViewState["path"];
                if (d!=null)
                {
                    return ((string)d);
                }
                return "/images/";
            }
            set
            {
                ViewState["path"] = value;
            }
        }
        public string DefaultImageUrl
        {
            get
            {
                var d = ViewState["DefaultImageUrl"];
                if (d!=null)
                {
                    return ((string)d);
                }
                return "";
            }
            set
            {
                ViewState["DefaultImageUrl"] = value;
            }
        }

        private string GetDefaultImageUrl()
        {
            return "";
        }
        #region IValue Members

        public void SetParam(object o)
        { }

        public object Value
        {
            get
            {
                // Inside this class, the Path property hides System.IO.Path, so the fully
                // qualified name is needed here.
                return System.IO.Path.GetFileName(ImageUrl);
            }
            set
            {
                if (value != null)
                {
                    string s = value.ToString();
                    if (!String.IsNullOrEmpty(s))
                    {
                        // Only values with no "/" are treated as bare names. For example, Path
                        // "/img" and value "a.png" give "/img/a.png", and the slash is not doubled
                        // when Path already ends in "/". A value like "pics/a.png" is used as
                        // given.
                        if (s.IndexOf("/") == -1 )
                        {
                            string p = Path;
                            if (Path == "" || Path[Path.Length - 1] != '/')
                            {
                                p = Path + "/";
                            }
                            s = p + s;
                        }
                        ImageUrl = s;
                    }
                    else
                    {
                        // A null or empty value sets ImageUrl to the result of GetDefaultImageUrl.
                        ImageUrl = GetDefaultImageUrl();
                    }
                }
                else
                {
                    ImageUrl = GetDefaultImageUrl();
                }
            }
        }

        #endregion
    }
}

/*
 * Web control that renders one advert inside a div. The advert is chosen by AdvertID, taken from
 * view state or else the "id" query value. When the id is -1, the control falls back to a lookup
 * by AdName. The Ad property loads the advert once per instance and hides it unless it is
 * approved. Attribute rendering adds its width and height, and the contents are an ExtendImage for
 * image adverts or a literal for HTML ones.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Common;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Adverts
{
    public class AdvertiseControl : WebControl
    {
        public AdvertiseControl() { }

        public int AdvertID
        {
            get
            {
                object obj = ViewState["AdvertID"];
                // An explicit -1 in view state also falls through to the query string.
                int advertID = (obj == null) ? -1 : (int)obj;
                if (advertID == -1)
                {
                    advertID = MContext.Current.GetIntFromQueryString("id");
                }
                return advertID;
            }
            set { ViewState["AdvertID"] = value; }
        }

        public string AdName
        {
            get
            {
                object obj = ViewState["AdName"];
                if (obj != null) return obj as string;
                return "";
            }
            set { ViewState["AdName"] = value; }
        }

        Advert ad = null;
        Advert Ad
        {
            get
            {
                // The lookup result stays in the field even when it is not approved, so later
                // reads do not call AdvertAccess again. The approval check runs on every read.
                if (ad == null)
                {
                    if (AdvertID == -1)
                    {
                        ad = AdvertAccess.GetAdvert(AdName);
                    }
                    else
                    {
                        ad = AdvertAccess.GetAdvert(AdvertID);
                    }
                }
                if (ad != null && ad.State != ApproveState.Allow) return null;
                return ad;
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get
            {
                return HtmlTextWriterTag.Div;
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (Ad != null)
            {
                // The field ad is read only after Ad has returned non-null, which has loaded it
                // and confirmed approval.
                if (!string.IsNullOrEmpty(ad.Width)) writer.AddAttribute(HtmlTextWriterAttribute.Width, Ad.Width);
                if (!string.IsNullOrEmpty(ad.Height)) writer.AddAttribute(HtmlTextWriterAttribute.Height, Ad.Height);
            }
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (DesignMode)
            {
                // In the designer it writes a placeholder such as "AdvertiseControl-ad1" instead
                // of the div.
                writer.Write(this.GetType().Name + "-" + ID);
                return;
            }
            base.Render(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (Ad != null)
            {
                if (Ad.AdType == AdvertType.ImageOrFlash)
                {
                    ExtendImage image = new ExtendImage();
                    if (!string.IsNullOrEmpty(ad.FileName))
                    {
                        image.ImageUrl = ad.FileName;
                    }
                    else
                    {
                        // Uses an app-relative path under ~/upload/, with FileName taking
                        // precedence when set.
                        image.ImageUrl = "~/upload/" + ad.Content;
                    }
                    image.NavigateUrl = Ad.NavigateUrl;
                    image.RenderControl(writer);
                }
                else if (Ad.AdType == AdvertType.Html)
                {
                    Literal literal = new Literal();
                    if (!string.IsNullOrEmpty(ad.FileName))
                    {
                        // The file is read with the gb2312 encoding, as in AD.
                        literal.Text = IncludeControl.GetStringFromFile(ad.FileName, "gb2312");
                    }
                    else
                    {
                        literal.Text = Ad.Content;
                    }
                    literal.RenderControl(writer);
                }
            }
        }

    }
}

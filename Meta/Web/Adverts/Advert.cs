/*
 * Holds one advert record as plain get/set properties, filled by the data provider and read by
 * this module's tags, controls and editor. How Content is used depends on AdType: for ImageOrFlash
 * it is a file name under /upload/, for Html it is markup, and a non-empty FileName overrides
 * either.
 */
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta;
using Meta.Web.Security;
using Meta.Passport;
using Meta.Web.Controls;
using Meta.Controls;

namespace Meta.Web.Adverts
{
    public class Advert
    {
        public Advert()
        {
        }

        /// <summary>
        /// Permission code checked by the editor and list pages. Register declares the same value,
        /// 11000, for the module.
        /// </summary>
        public static int PermissionID = 11000;

        private int advertId;
        private string name;
        private AdvertType type;
        private string description;
        /// <summary>
        /// Kept as strings and written verbatim into HTML attributes or CSS, so any unit suffix
        /// must be part of the value.
        /// </summary>
        private string height;
        private string width;
        private string filename;
        private string content;
        private string navigateUrl;
        private AdvertDisplayStyle display;
        private ApproveState state;
        /// <summary>
        /// Id of an enumeration item naming the group. AdvertList turns it into text via
        /// Enumerations.IDToText.
        /// </summary>
        private int groupID;

        public int AdvertId
        {
            get { return advertId; }
            set { advertId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public int GroupID
        {
            get { return groupID; }
            set { groupID = value; }
        }

        public string Height
        {
            get { return height; }
            set { height = value; }
        }

        public string Width
        {
            get { return width; }
            set { width = value; }
        }

        public AdvertType AdType
        {
            get { return type; }
            set { type = value; }
        }

        public AdvertDisplayStyle Display
        {
            get { return display; }
            set { display = value; }
        }

        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public string NavigateUrl
        {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }

        public ApproveState State
        {
            get { return state; }
            set { state = value; }
        }

    }
}

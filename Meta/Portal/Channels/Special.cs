/*
 * Holds a special topic page attached to a channel and builds it as one static file. Build
 * resolves SpecialTemplate through PageHelper.GetTemplate and passes SpecialId to the template as
 * the SpecialID attribute. It then hands off to Channel.BuildPage, which parses the template and
 * saves it to SpecialPage. Exceptions from that call propagate, and its return value is dropped.
 */
using System;
using System.Collections.Specialized;

namespace Meta.Portal.Channels
{
    public class Special
    {
        int specialId;
        int channelId;
        string specialCode;
        string specialName;
        string description;
        string specialTemplate;
        string specialPage;
        string imageUrl;
        int display = (int)DisplayStyle.Visible;
        int sortOrder;
        string navigateUrl;
        NameValueCollection customProperties = new NameValueCollection();
        /// <summary>
        /// Names are lowercased on both get and set, so any casing reaches the same entry.
        /// </summary>
        public string this[string name]
        {
            get { return customProperties[name.ToLower()]; }
            set { customProperties[name.ToLower()] = value; }
        }

        public int SpecialId
        {
            get { return specialId; }
            set { specialId = value; }
        }
        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }
        public string SpecialCode
        {
            get { return specialCode; }
            set { specialCode = value; }
        }
        public string SpecialName
        {
            get { return specialName; }
            set { specialName = value; }
        }
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public string SpecialTemplate
        {
            get { return specialTemplate; }
            set { specialTemplate = value; }
        }
        public string SpecialPage
        {
            get { return specialPage; }
            set { specialPage = value; }
        }
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
        public int Display
        {
            get { return display; }
            set { display = value; }
        }
        public int SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }
        public string NavigateUrl
        {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }

        public string Url
        {
            get
            {
                // NavigateUrl is a format pattern with SpecialId as {0}; otherwise SpecialPage is
                // returned as stored, without the host prefix that Channel.Url can add.
                if (!string.IsNullOrEmpty(NavigateUrl))
                {
                    return string.Format(NavigateUrl, SpecialId);
                }

                return SpecialPage;
            }
        }
        /// <summary>
        /// 生成专题
        /// </summary>
        public void Build()
        {
            string tempLate = PageHelper.GetTemplate(SpecialTemplate);
            NameValueCollection parems = new NameValueCollection();
            parems.Add("SpecialID", SpecialId.ToString());
            // Saves to SpecialPage as given; unlike channel pages, no paging loop runs here.
            Channel.BuildPage(tempLate, SpecialPage, parems);
        }
    }
}

/*
 * An index row that links one content item, found by the ContentType string and the ContentId
 * Guid, to the special it is listed under (SpecialId). It keeps a copy of the subject,
 * description, date, state and page URL for listing. PageUrlB decides whether to use the stored
 * URL or to ask the content item for its own.
 */
using System;

namespace Meta.Contents
{
	/// <summary>
	/// 专题索引类
	/// </summary>
	public class SpecialIndex
	{
		private int id;
        /// <summary>
        /// 内容编号
        /// </summary>
        private Guid contentId;
        /// <summary>
        /// 内容标题
        /// </summary>
        private string subject;
        /// <summary>
        /// 内容描述
        /// </summary>
        private string description;
        /// <summary>
        /// 创建日期
        /// </summary>
        private DateTime dateline;

        private string pageUrl;

        private int specialId;

        private int state;

        private string ctype;
        /// <summary>
        /// 编号
        /// </summary>
        public int Id{
            get { return id; } 
            set{ id = value; }
        }

        public int SpecialId
        {
            get { return specialId; }
            set { specialId = value; }
        }

        public Guid ContentId{
            get { return contentId; } 
            set{ contentId = value; }
        }
            
		public string Subject{
            get { return subject; } 
            set{ subject = value; }
        }

        public string PageUrl
        {
            get { return pageUrl; }
            set { pageUrl = value; }
        }

        public DateTime Dateline{
            get { return dateline; } 
            set{ dateline = value; }
        }

        /// <summary>
        /// 内容描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public int State
        {
            get { return state; }
            set { state = value; }
        }

        public string ContentType{
            get { return ctype; } 
            set{ ctype = value; }
        }

        /// <summary>
        /// 访问路径
        /// </summary>
        public string PageUrlB
        {
            get
            {
                // The stored URL is used only when it is not empty and the site's AspxPage setting
                // is off. Otherwise the owning content is loaded and its PageUrlB is returned.
                if (string.IsNullOrEmpty(PageUrl)||SiteConfig.GetConfig().AspxPage)
                {
                    if (_content == null)
                    {
                        _content = Accessor.GetContent(ContentType, ContentId);
                    }
                    if (_content != null)
                    {
                        return _content.PageUrlB;
                    }
                    else
                        return "javascript:void(0)";
                }
                else
                {
                    return PageUrl;
                }
            }
        }

        /// <summary>
        /// Caches the looked-up content. A null result is not cached, so the lookup is tried again
        /// on the next call.
        /// </summary>
        private Content _content;
	}

}

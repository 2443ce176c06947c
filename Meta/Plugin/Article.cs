/*
 * Represents an article whose HTML body is normalised, paged and re-addressed on demand. The Body
 * setter turns the page-break markers it recognises into one pagebreak div. The Body getter can
 * auto-page by inserting pagesep after paragraph ends, and for an unsaved article it uploads
 * embedded images once. Body2 optionally prefixes relative image URLs with the site URL, and Bodys
 * splits Body2 on both markers to drive PageCount, HasMorePages and BodyRead. Image lists, child
 * attachments, attachment lists, Body2 and the page array are cached on first read, and later
 * changes to the body do not reset them.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Meta;
using Meta.Data;
using Meta.Passport;
using Meta.Contents;

using System.Collections.Generic;

namespace Meta.Plugin
{
    /// <summary>
    /// 文章类
    /// </summary>
    [Serializable]
    public class Article : Content
    {

        #region 公共属性

        #region Body
        /// <summary>
        /// 文章正文
        /// </summary>
        public string Body
        {
            get
            {
                // Runs on every read while AutoPaging is true, so reading Body can rewrite the
                // stored body by inserting page separators.
                if (this.AutoPaging)
                {
                    this.BodyPaging();
                }
                // Only an unsaved article (negative Id) has its inline images uploaded. The
                // uploaded flag limits this to one pass per instance, and the call rewrites body
                // in place through ref.
                if (this.Id < 0 && !this.uploaded)
                {
                    if (this.UploadImageInHtml)
                    {
                        HtmlAttachments.UploadImageInHtml(ref this.body, SrcPrefix);
                        this.uploaded = true;
                    }
                }
                return this.body;
            }
            set
            {
                this.body = value;
                if (!string.IsNullOrEmpty(this.body))
                {
                    // Both a page-break-after div (matched lazily up to its first closing div) and
                    // the pagesep comment become the pagebreak div. Singleline lets the match
                    // cross line breaks.
                    string regKey = "<div style=\"page-break-after.*?</div>|<!--##page##-->";
                    this.body = Regex.Replace(this.body, regKey, this.pagebreak, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                }
            }
        }
        #endregion

        #region TitleImage
        /// <summary>
        /// 文章标题图片
        /// </summary>
        public string TitleImage
        {
            get
            {
                // Reading TitleImage has side effects: CreateThumbnail may write an image file and
                // insert or update an attachment, replacing titleImage with the new attachment id.
                CreateThumbnail();
                return this.titleImage;
            }
            set
            {
                this.titleImage = value;
            }
        }
        #endregion

        #region Subhead
        /// <summary>
        /// 文章副标题
        /// </summary>
        public string Subhead
        {
            get
            {
                return this.subhead;
            }
            set
            {
                this.subhead = value;
            }
        }
        #endregion

        #region Shortitle
        /// <summary>
        /// 文章短标题
        /// </summary>
        public string Shorttitle
        {
            get
            {
                return this.shortTitle;
            }
            set
            {
                this.shortTitle = value;
            }
        }
        #endregion

        #region Attachfiles
        /// <summary>
        /// 文章附件
        /// </summary>
        public string Attachfiles
        {
            get
            {
                return this.atts;
            }
            set
            {
                this.atts = value;
            }
        }
        #endregion

        #region Source
        /// <summary>
        /// 文章来源
        /// </summary>
        public string Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = HtmlEncode(value);
            }
        }
        #endregion

        #region Author
        /// <summary>
        /// 文章作者
        /// </summary>
        public string Author
        {
            get
            {
                if (!string.IsNullOrEmpty(this.author))
                {
                    return this.author;
                }
                return this.username;
            }
            set
            {
                this.author = value;
            }
        }
        #endregion

        #region 是否拥有附件
        /// <summary>
        /// 文章是否拥有附件
        /// </summary>
        public bool HasAtts
        {
            get
            {
                return !string.IsNullOrEmpty(this.atts);
            }
        }
        /// <summary>
        /// 儿子文章是否拥有附件
        /// </summary>
        public bool HasCatts
        {
            get
            {
                return !string.IsNullOrEmpty(this.Cattachfiles);
            }
        }
        #endregion

        #region 儿子文章附件集合
        /// <summary>
        /// 儿子文章附件集合
        /// </summary>
        public string Cattachfiles
        {
            get
            {

                // Built once by joining the Attachfiles strings of child Articles with commas; for
                // example, children holding "3,4" and "9" give "3,4,9". Other child types and
                // children without attachments are skipped, and no matches give "", which HasCatts
                // treats as none.
                if (this.catts == null)
                {
                    List<string> a = new List<string>();

                    // 创建儿子文章附件
                    foreach (Content content in this.Childs)
                    {
                        if (content is Article)
                        {
                            Article c = content as Article;
                            if (c.HasAtts)
                            {
                                a.Add(c.Attachfiles);
                            }
                        }
                    }

                    this.catts = String.Join(",", a.ToArray());
                }

                return this.catts;
            }
        }
        #endregion


        #region Title
        /// <summary>
        /// 文章标题
        /// </summary>
        public string Title
        {
            get
            {
                if (!string.IsNullOrEmpty(Shorttitle))
                {
                    return Shorttitle;
                }
                return Subject;
            }
        }
        #endregion

        #region 是否含有图片
        /// <summary>
        /// 文章是否含有图片
        /// </summary>
        public bool HasImage
        {
            get
            {
                // Derived from the images found in the body, so it may trigger Body's paging and
                // upload side effects.
                return this.ImageArray.Length > 0;
            }
            set
            {
                this.hasImg = value;
            }
        }
        #endregion

        #region 文章标题图片URL
        /// <summary>
        /// 文章标题图片URL
        /// </summary>
        public string TitleImageUrl
        {
            get
            {
                // The title image is read as an attachment id, going through the TitleImage getter
                // and therefore possibly creating the thumbnail first. The found attachment is
                // cached in tia. Without a usable id, the first body image is used, and failing
                // that "".
                int fileId = TypeParse.ToInt(this.TitleImage);
                if (fileId > 0)
                {
                    if (this.tia == null)
                        this.tia = Attachments.GetAttachment(fileId);
                    if (this.tia != null)
                    {
                        return this.tia.UploadFilename;
                    }
                }

                if (this.ImageArray.Length > 0)
                    return ImageArray[0];
                return "";
            }
        }
        #endregion

        #region ThumbnailIndexOfImages
        /// <summary>
        /// 文章标题图片指向的文章正文图片索引
        /// </summary>
        public int ThumbnailIndexOfImages
        {
            get
            {
                // A negative index is reported as 0, which CreateThumbnail treats as no thumbnail.
                if (this.thumbnailIndexOfImages >= 0)
                    return this.thumbnailIndexOfImages;
                return 0;
            }
            set
            {
                this.thumbnailIndexOfImages = value;
            }
        }
        #endregion

        #region 图片实际宽度
        /// <summary>
        /// 图片实际宽度
        /// </summary>
        public double ThumbnailWidth
        {
            get
            {
                // Values under 10 fall back to 100; for example, 5 gives 100 and 120 stays 120.
                // ThumbnailHeight follows the same rule.
                if (this.thumbnailWidth >= 10)
                    return this.thumbnailWidth;
                return 100;
            }
            set
            {
                this.thumbnailWidth = value;
            }
        }
        #endregion

        #region 图片实际高度
        /// <summary>
        /// 图片实际高度
        /// </summary>
        public double ThumbnailHeight
        {
            get
            {
                if (this.thumbnailHeight >= 10)
                    return this.thumbnailHeight;
                return 100;
            }
            set
            {
                this.thumbnailHeight = value;
            }
        }
        #endregion

        protected virtual void CreateThumbnail()
        {
            // The index is 1-based: 1 selects ImageArray[0], and 0 or any value past the image
            // count skips all work.
            if (ThumbnailIndexOfImages < 1 || ThumbnailIndexOfImages > this.ImageArray.Length)
                return;

            string image = this.ImageArray[ThumbnailIndexOfImages - 1];
            string filePath = "";
            Attachment titleImageAttachment = null;
            // An existing title-image attachment keeps its file path, so the new thumbnail
            // overwrites that file.
            if (!string.IsNullOrEmpty(this.titleImage))
            {
                int titleImageId = TypeParse.ToInt(this.titleImage);
                if (titleImageId > 0)
                {
                    titleImageAttachment = Attachments.GetAttachment(titleImageId);
                    if (titleImageAttachment != null)
                        filePath = titleImageAttachment.FilePath;
                }
            }
            // With no reusable path, the file goes in a year-month folder and is named by the
            // current file time plus the source image's extension.
            if (string.IsNullOrEmpty(filePath))
            {
                string date = DateTime.Now.ToString("yyyyMM");
                filePath = date + "/" + DateTime.Now.ToFileTime().ToString() + System.IO.Path.GetExtension(image);
            }

            // The path is resolved under the configured upload folder, and the directory is
            // created first because a new month folder may not exist yet.
            string thumbnail = MContext.MapPath(SiteConfig.GetConfig().UploadfilesPath + "//" + filePath);
            Directory.CreateDirectory(Path.GetDirectoryName(thumbnail));
            PageHelper.CreateThumbnail(MContext.MapPath(image), ThumbnailWidth, ThumbnailHeight, ThumbnailStyle.BothScaling, thumbnail);
            // A new attachment is inserted and its returned id is stored as text in titleImage,
            // which TitleImageUrl later parses. An existing one only has its file name updated.
            if (titleImageAttachment == null)
            {
                titleImageAttachment = new Attachment();
                titleImageAttachment.FileName = Path.GetFileName(image);
                titleImageAttachment.FilePath = filePath;
                titleImage = Attachments.AttAccess(titleImageAttachment, ActionType.Insert).ToString();
            }
            else
            {
                titleImageAttachment.FileName = Path.GetFileName(image);
                Attachments.AttAccess(titleImageAttachment, ActionType.Update);
            }
        }

        #region 文章图片数组
        string[] imageUrls;
        /// <summary>
        /// 文章图片数组
        /// </summary>
        public string ImageUrl
        {
            get
            {
                // Caches the first body image, or titleImage when the body has none. Relative
                // values are URL-encoded. It also fills imageUrls, which ImageArray shares.
                if (this.imageUrl == null)
                {
                    this.imageUrls = StringHelper.MatchImg(this.Body);

                    this.imageUrl = imageUrls.Length > 0 ? imageUrls[0] : this.titleImage;
                    if (string.IsNullOrEmpty(this.imageUrl))
                        this.imageUrl = "";
                    else if (!StringHelper.IsAbsoluteUrl(this.imageUrl))
                        this.imageUrl = StringHelper.UrlEncode(this.imageUrl);
                }
                return this.imageUrl;
            }
        }

        /// <summary>
        /// 获得文章图片数组
        /// </summary>
        public string[] ImageArray
        {
            get
            {
                // Matching reads Body, so the first read can also page the body or upload its
                // images.
                if (imageUrls == null)
                {
                    imageUrls = StringHelper.MatchImg(this.Body);
                }

                return imageUrls;
            }
        }
        #endregion

        #region ContentType
        /// <summary>
        /// 获得此栏目的内容类型说明
        /// </summary>
        public override string ContentType
        {
            get
            {

                return "art";
            }
        }
        #endregion

        /// <summary>
        /// Works on the body field directly, so no paging or upload is triggered.
        /// </summary>
        protected override string GetDescription()
        {
            string s = StringHelper.ClearHtml(body);
            // Only spaces and carriage returns are removed; line feeds stay in the text.
            s = s.Replace(" ", "").Replace("\r", "").Trim();
            if (s.Length > 200)
                s = s.Substring(0, 200);
            // Cuts at the last full stop, trying 。, '.', '，' and ',' in turn until one sits at
            // index 80 or later. For example, a 200-character text whose last 。 is at 150 returns
            // its first 150 characters plus "。".
            int n = s.LastIndexOf("。");
            if (n < 80)
                n = s.LastIndexOf(".");
            if (n < 80)
                n = s.LastIndexOf("，");
            if (n < 80)
                n = s.LastIndexOf(",");
            // With no usable break, text up to 160 characters is returned unchanged, and longer
            // text is cut to 160 characters and given a trailing "。".
            if (n < 80)
            {
                if (s.Length > 160)
                    n = 160;
                else
                    return s;
            }
            return s.Substring(0, n) + "。";
        }

        private List<Attachment> attArray;
        /// <summary>
        /// 文章附件列表集
        /// </summary>
        public List<Attachment> AttArray
        {
            get
            {
                // Parsed once from the atts id string and cached, so a later change to Attachfiles
                // is not reflected.
                if (this.attArray == null)
                    this.attArray = Attachments.GetAttachments(this.atts);
                return this.attArray;
            }
        }

        #region 文章分页显示
        /// <summary>
        /// 文章自动分页
        /// </summary>
        public bool AutoPaging
        {
            get
            {
                return this.autopaging;
            }
            set
            {
                this.autopaging = value;
            }
        }

        /// <summary>
        /// 自动分页时字符数
        /// </summary>
        public int PageLength
        {
            get
            {
                // Values under 10 fall back to 3000 characters.
                if (this.pageLength >= 10)
                    return this.pageLength;
                return 3000;
            }
            set
            {
                this.pageLength = value;
            }
        }

        /// <summary>
        /// 自动分页
        /// </summary>
        protected virtual void BodyPaging()
        {
            // The threshold counts plain text, but split positions count raw HTML, so markup adds
            // to each page's size.
            string temp = StringHelper.ClearHtml(this.body);
            if (temp.Length < this.PageLength)
                return;
            // Existing markers are removed first so the pages are rebuilt from scratch.
            this.body = this.body.Replace(this.pagesep, "").Replace(this.pagebreak, "");
            // Each pass looks for the first </p> at or after the next multiple of PageLength; for
            // example, PageLength 3000 on a 7000-character body searches from 3000 and from 6000.
            int n = this.body.Length / this.PageLength;
            for (int i = 0; i < n; i++)
            {
                int index = this.body.IndexOf("</p>", this.PageLength * (i + 1), StringComparison.OrdinalIgnoreCase);
                // A paragraph end within the last 100 characters stops paging, which avoids a tiny
                // final page.
                if (index > this.body.Length - 100)
                    return;
                // Adding 4 places the separator just after "</p>".
                if (index > 0)
                    this.body = this.body.Insert(index + 4, this.pagesep);
                // If the paragraph end lies beyond the next boundary, that boundary is skipped so
                // two separators do not land close together.
                if (index > this.PageLength * (i + 2))
                    i++;
            }
        }

        /// <summary>
        /// 分页数组
        /// </summary>
        private string[] Bodys
        {
            get
            {
                if (this.bodys == null)
                {
                    // Both markers split pages, and RemoveEmptyEntries drops empty pieces such as
                    // a marker at the very start. The split uses Body2, so the pages carry
                    // absolute URLs when those are enabled.
                    this.bodys = this.Body2.Split(new string[] { this.pagesep, this.pagebreak }, StringSplitOptions.RemoveEmptyEntries);
                }
                return this.bodys;
            }
        }

        /// <summary>
        /// 文章是否含有下一页
        /// </summary>
        public override bool HasMorePages
        {
            get
            {
                return this.Bodys.Length > 1 && this.PageIndex <= PageCount;
            }
        }

        /// <summary>
        /// 文章总页数
        /// </summary>
        public override int PageCount
        {
            get
            {
                return this.Bodys.Length;
            }
        }

        /// <summary>
        /// 获得当前页内容
        /// </summary>
        public string BodyRead
        {
            get
            {
                // PageIndex is clamped into 1..PageCount and written back; for example, index 9
                // with 3 pages becomes 3 and returns the third piece.
                if (this.PageCount > 1)
                {
                    if (this.PageIndex > PageCount)
                        this.PageIndex = this.PageCount;
                    if (this.PageIndex < 1)
                        this.PageIndex = 1;
                    return this.Bodys[PageIndex - 1];
                }
                else
                {
                    // A single page returns Body2 as a whole rather than the split piece.
                    return this.Body2;
                }
            }
        }
        #endregion
        #endregion

        #region Body2
        /// <summary>
        /// 相对当前
        /// </summary>
        public string Body2
        {
            get
            {
                SiteConfig config = SiteConfig.GetConfig();
                // With absolute paths on, the rewritten body is built once with SiteUrl as its
                // prefix, and later body or config changes are not picked up. Otherwise Body is
                // returned on each read.
                if (config.AbsolutePath)
                {
                    if (this.body2 == null)
                    {
                        this.baseurl = config.SiteUrl;
                        this.body2 = this.Body;
                        // 绝对化正文内地址
                        SetAbsoluteUrl(ref this.body2);
                    }
                    return this.body2;
                }
                return this.Body;
            }
        }

        #region 相对地址绝对化
        /// <summary>
        /// 相对地址绝对化
        /// </summary>
        /// <param name="data"></param>
        private void SetAbsoluteUrl(ref string data)
        {
            if (!string.IsNullOrEmpty(data))
            {
                // Every img tag matched by imgsrc is passed to Replace, which may rewrite its URL.
                data = Regex.Replace(data, imgsrc, new MatchEvaluator(Replace), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
        }
        private string Replace(Match match)
        {
            try
            {
                // A relative URL gets baseurl put in front of it. Every occurrence of that URL
                // text inside the matched tag is replaced, and any exception leaves the tag
                // unchanged.
                string url = match.Groups["url"].Value;
                if (!string.IsNullOrEmpty(url) && !StringHelper.IsAbsoluteUrl(url))
                {
                    return match.Value.Replace(url, this.baseurl + url);
                }
            }
            catch { }
            return match.Value;
        }
        #endregion
        #endregion

        #region HTML上传图片
        /// <summary>
        /// 保存html中的图片到本地
        /// </summary>
        public bool UploadImageInHtml
        {
            get
            {
                return this.uploadImageInHtml;
            }
            set
            {
                this.uploadImageInHtml = value;
            }
        }

        /// <summary>
        /// 前缀
        /// </summary>
        public string SrcPrefix
        {
            get
            {
                return this.srcPrefix;
            }
            set
            {
                this.srcPrefix = value;
            }
        }
        #endregion

        #region 属性扩展
        /// <summary>
        /// 是否属性扩展
        /// </summary>
        public override bool AllowExtend
        {
            get { return true; }
        }

        /// <summary>
        /// 设置插件的Disabled属性中的Controllers
        /// </summary>
        public override string[] Disableds()
        {
            // The two upload-related settings are the property names this returns.
            return new string[] { "UploadImageInHtml", "SrcPrefix" };
        }
        #endregion

        #region 私有变量
        string body = "";
        private string titleImage;
        private string subhead;
        private string atts;
        private string shortTitle;
        private string source;
        private string author;
        private string catts;
        private bool hasImg;
        private Attachment tia;
        private int thumbnailIndexOfImages;
        private string imageUrl;
        private bool autopaging;
        private string[] bodys;
        private string body2;
        private string baseurl;
        private bool uploaded;
        /// <summary>
        /// The defaults match the getters' fallbacks of 100, 100 and 3000.
        /// </summary>
        private double thumbnailWidth = 100;
        private double thumbnailHeight = 100;
        private int pageLength = 3000;
        /// <summary>
        /// pagesep is inserted by BodyPaging and pagebreak is the form the Body setter produces.
        /// Bodys splits on both.
        /// </summary>
        private readonly string pagesep = "<!--##page##-->";
        private readonly string pagebreak = "<div style=\"page-break-after: always\"><span style=\"display: none\">&nbsp;</span></div>";
        string imgsrc = "<img(?<Attributes1>[\\s\\S]*?)src=(?<hhh>['\"\"]?)(?<url>[^\\[^>]*?[gif|jpg|jpeg|bmp|bmp])\\2(?<Attributes2>[\\s\\S]*?)>";
        /// <summary>
        /// Inline-image upload is on by default, so a new article uploads its images on the first
        /// read of Body.
        /// </summary>
        private bool uploadImageInHtml = true;
        private string srcPrefix = "";
        #endregion
    }
}

/*
 * Collects content by reading pages from a lazily built IDataSource and matching each page against
 * the item's content regexes. Each page then becomes either an entity inserted through DataHelper
 * or a text file of the captured fields. The constructor compiles the content and clear patterns,
 * parses "key=value" default lines and reads the next-page settings from the CollectItem, and all
 * later calls reuse that state. Test reads one page and returns a report of what each named group
 * captured, while Import loops over every page and raises Collected before each one is turned into
 * a record.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Net;
using System.Collections;
using Meta;
using Meta.Data;
using Meta.Contents;
using Meta.Diagnostics;
using Meta.Passport;

namespace Meta.Plugin
{
    /// <summary>
    /// 采集类
    /// </summary>
    public class MfCollecter : ICollecter
    {
        #region 公共属性和方法

        /// <summary>
        /// 获取采集项目名称
        /// </summary>
        public string CollectName
        {
            get { return collect.Name; }
        }

        /// <summary>
        /// Import sets this just before Collected fires, so event handlers and plugin fields see
        /// the address of the page being processed.
        /// </summary>
        public string CurrentSrc
        {
            get { return this.currentSrc; }
        }

        /// <summary>
        /// 采集过程中发生的事件
        /// </summary>
        public event EventHandler Collected;

        #endregion


        private string ToRegularForHref(string s)
        {
            //提取正则表达式项
            string replace = @"(?<${value}>[^\[^>]*?)";
            string temp = s.Replace("\n", "");
            temp = Regex.Replace(temp, expression, replace);
            temp = Regex.Replace(temp, commonexp, commonpat);
            return temp;
        }


        private string ToRegular(string s)
        {
            string temp = s.Replace("\n", "");
            temp = Regex.Replace(temp, expression, pattern);
            temp = Regex.Replace(temp, commonexp, commonpat);
            return temp;
        }

        /// <summary>
        /// Both lists are filled once by the constructor. Each content regex is matched against a
        /// whole page, and its named groups become field names. The matches of each clear regex are
        /// deleted from every captured value.
        /// </summary>
        List<Regex> regs = new List<Regex>();	// 采集规则
        List<Regex> cregs = new List<Regex>();    //清除规则
        SiteConfig config = SiteConfig.GetConfig();

        // 构造函数
        #region 构造函数
        public MfCollecter(CollectItem ci)
        {

            collect = ci;
            //替换式
            string[] arry = ci.ContentPatterns.Split('\r');
            foreach (string temp in arry)
            {
                if(!string.IsNullOrEmpty(temp))
                {
                     string ptemp = CollectHelper.ToRegular(temp);
                     // Singleline lets '.' cross line breaks, so a lazy group can span several
                     // lines of HTML; content and clear regexes get the same options.
                     regs.Add(new Regex(ptemp, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline));
                }
            }


            if (!string.IsNullOrEmpty(ci.Clear))
            {
                //清除广告格式化
                arry = ci.Clear.Split('\r');
                foreach (string temp in arry)
                {
                    if (!string.IsNullOrEmpty(temp))
                    {
                        string ctemp = CollectHelper.ToRegular(temp);
                        cregs.Add(new Regex(ctemp, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline));
                    }
                }
            }

            //替换格式器
            if (ci.ReplaceType > 0)
            {
                // This is built only when ReplaceType is positive, and Test and CreateInstance
                // check the same condition before using it, so with ReplaceType 0 it stays null
                // and is never touched.
                tr = new Meta.Contents.TextResources(Locations.Fomat(config.Synonyms), 0);
            }

            //默认采集设置
            defaultValues = new NameValueCollection();
            // Each "key=value" line of the item's "default" setting becomes a default field value,
            // and everything after "key=" is kept, so "title=a=b" yields key "title" and value
            // "a=b". The '\n' left by the '\r' split is stripped from both key and value, and
            // lines without '=' are ignored.
            foreach (string temp in (ci["default"] ?? "").Split('\r'))
            {
                if (!string.IsNullOrEmpty(temp))
                {
                    string[] values = temp.Split('=');
                    if (values.Length > 1 && defaultValues[values[0]] == null)
                              defaultValues.Add(values[0].Replace("\n", ""), temp.Replace(values[0] + "=", "").Replace("\n", ""));
                }
            }

            string df = collect["datafields"];
            string ad = collect["attfields"];
            datafields = string.IsNullOrEmpty(df) ? new string[0] : df.Split(',');
            attfields = string.IsNullOrEmpty(ad) ? new string[0] : ad.Split(',');

            // nextpage names the captured group that may hold a next-page link, and nexturl
            // becomes a regex whose "href" group is read; in this class both are used only by
            // Test's report.
            nextpro = collect["nextpage"];
            pagebreak = collect["pagebreak"];
            if (!string.IsNullOrEmpty(collect["nexturl"]))
                nextUrl = CollectHelper.ToRegularForHref(collect["nexturl"]);

        }
        #endregion

        #region 采集数据源

        private IDataSource DataSource
        {
            get
            {
                // The source is created on first access and then kept, so Test and Import share
                // one source and its read position. The charset is assigned only when the item
                // defines one and is otherwise left untouched.
                if (src == null)
                {
                    src = CollectHelper.CreateSource(collect.Source);
                    src.Settings = collect.Settings;
                    src.Listing = collect.Listing;
                    src.Pattern = CollectHelper.ToRegularForHref(collect.Pattern);
                    if (!string.IsNullOrEmpty(collect["charset"]))
                        src.Charset = collect["charset"];
                }
                return src;
            }
        }

        #endregion

        #region 测试采集规则

        /// <summary>
        /// 测试采集规则
        /// </summary>
        public string Test()
        {
            try
            {
                // Problems are reported inside the returned text rather than thrown. Errors while
                // matching land in the inner catch after the partial report, and errors from the
                // source itself land in the outer catch.
                StringBuilder sb = new StringBuilder();
                DateTime dt = DateTime.Now;
                string data = "";
                sb.Append(DataSource.Test());
                sb.Append("=======================================================\r\n\r\n");
                // Only the first page returned by Read is examined here, whereas Import keeps
                // calling Read until it returns false.
                if (DataSource.Read(ref data))
                {
                    sb.Append("测试地址：" + DataSource.Current + "\r\n");
                    sb.Append("=======================================================\r\n\r\n");
                    try
                    {
                        foreach (string key in defaultValues.Keys)
                        {
                            sb.Append(key + "：" + defaultValues[key] + "\r\n");
                        }
                        sb.Append("------------------------------------------------\r\n");
                        foreach (Regex reg in regs)
                        {
                            string strTemp = data;
                            Match m = reg.Match(strTemp);
                            if (m.Success)
                            {
                                foreach (string name in reg.GetGroupNames())
                                {
                                    // Group "0" is the whole match and is skipped. Every other
                                    // group is printed after the clear patterns and the optional
                                    // replacement, but without image localisation, so Test
                                    // downloads nothing.
                                    if (name != "0")
                                    {
                                        string strToClient = ClearAd(m.Groups[name].Value);
                                        if (collect.ReplaceType > 0)
                                            strToClient = tr.Replace(strToClient, collect.ReplaceType == 2);
                                        sb.Append(name + "\r\n");
                                        sb.Append(strToClient + "\r\n");

                                        // The group name is compared with nextpage regardless of
                                        // case. The next-page regex then runs against the whole
                                        // page, not just the captured group, and only its "href"
                                        // group is shown.
                                        if (!string.IsNullOrEmpty(nextpro) && nextpro.ToLower() == name.ToLower() && !string.IsNullOrEmpty(nextUrl))
                                        {
                                            Match mm = Regex.Match(data, nextUrl, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                                            if (mm.Success)
                                            {
                                                sb.Append("----------------------------------------------------\r\n");
                                                sb.Append(name + "包含下一页URL：" + mm.Groups["href"].Value + "\r\n");
                                            }
                                        }

                                        sb.Append("----------------------------------------------------\r\n");
                                    }
                                }
                            }
                            else
                            {
                                foreach (string name in reg.GetGroupNames())
                                {
                                    // When the match fails, the group names are listed as not
                                    // found, skipping "0" and also "1".
                                    if (name != "0" && name != "1")
                                    {
                                        sb.Append(name + "\r\n");
                                        sb.Append("--未找到--\r\n");
                                    }
                                }
                            }
                        }

                        sb.Append("=======================================================\r\n\r\n");
                        sb.Append("采集测试成功,耗时" + (long)(DateTime.Now - dt).TotalMilliseconds + "毫秒!");
                    }
                    catch (Exception e)
                    {
                        sb.Append("采集发生错误：\r\n" + e.ToString());
                    }
                }
                else
                {
                    sb.Append("地址：" + DataSource.Current + "\r\n");
                    sb.Append("未采集到内容！\r\n");
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                return "错误：" + ex.ToString();
            }
        }

        #endregion

        #region 采集导入

        /// <summary>
        /// 采集导入
        /// </summary>
        public void Import()
        {
            string data = "";
            try
            {
                // Each successful Read fills data with one page. The first exception from reading,
                // matching, downloading or saving is logged and ends the whole run, so later pages
                // are not collected.
                while (DataSource.Read(ref data))
                {
                    this.currentSrc = DataSource.Current;
                    // Handlers run synchronously, before the page is stored, and can read
                    // CurrentSrc.
                    if (Collected != null)
                    {
                        Collected(this, new EventArgs());
                    }
                    CreateInstance(data);
                }
            }
            catch (Exception e)
            {
                Log.WriteError(DateTime.Now.ToString() + "采集发生错误[终止]：\r" + e.ToString());
            }
        }

        #endregion

        #region 创建相应类型数据实体，导入数据库
        /// <summary>
        /// 创建相应类型数据实体，导入数据库
        /// </summary>
        private void CreateInstance(string data)
        {
            object instance = null;
            // A non-empty ChannelIds selects an entity node whose instance receives the values.
            // Without it, the values go into a NameValueCollection that is written to a text file
            // instead of the database.
            if (!string.IsNullOrEmpty(collect.ChannelIds))
            {
                instance = EntityConfig.GetConfig().FindNode(collect.ChannelIds).CreateInstance();
            }
            else
            {
                instance = new NameValueCollection();
            }
            // Defaults are applied first, so a captured group with the same name overwrites them.
            foreach (string key in defaultValues.Keys)
            {
                SetContentValue(instance, key, defaultValues[key]);
            }

            // Every content regex is tried against the full page independently, so a later regex
            // with a group of the same name overwrites the earlier value.
            foreach (Regex reg in regs)
            {
                string strTemp = data;
                Match m = reg.Match(strTemp);
                if (m.Success)
                {
                    foreach (string name in reg.GetGroupNames())
                    {
                        if (name != "0")
                        {
                            string strToClient = ClearAd(m.Groups[name].Value);
                            // The order matters: the clear patterns run before images are
                            // localised, so removed markup never triggers a download, and the
                            // replacement pass runs last on the rewritten HTML.
                            strToClient = LocalImages(strToClient);
                            if (collect.ReplaceType > 0)
                                strToClient = tr.Replace(strToClient, collect.ReplaceType == 2);
                            SetContentValue(instance, name, strToClient);
                        }
                    }
                }
            }

            if (instance.GetType() == typeof(NameValueCollection))
            {
                NameValueCollection col = instance as NameValueCollection;
                string path = MContext.MapPath("~/" + this.collect.Name);
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // This writes one file per page under ~/<item name>, named from the current file
                // time and holding one "name##########value" line per field.
                using (StreamWriter sw = new StreamWriter(path + "\\" + DateTime.Now.ToFileTime().ToString() + ".txt"))
                {
                    foreach (string name in col.Keys)
                    {
                        sw.WriteLine(name + "##########" + col[name]);
                    }
                    sw.Close();
                }
            }
            else
            {
                ICollectContent cc = instance as ICollectContent;
                // An entity implementing ICollectContent can reject a page by returning false from
                // Validate, and such a page is dropped without an insert.
                if (cc != null && !cc.Validate())
                {
                    return;
                }
                DataHelper.Access(collect.ChannelIds, instance, ActionType.Insert);
            }
        }

        private void SetContentValue(object target, string field, string value)
        {
            // The type is compared by its exact full name, so only a plain NameValueCollection
            // takes this path, not a subclass.
            if (target.GetType().ToString() == "System.Collections.Specialized.NameValueCollection")
            {
                NameValueCollection nvc = target as NameValueCollection;
                nvc[field] = value;
                return;
            }

            ICollectContent cc = target as ICollectContent;
            // SetOriginalValue gets the first say and takes the field over completely by returning
            // true. It can also rewrite value by reference for the steps below.
            if (cc != null && cc.SetOriginalValue(field, ref value))
            {
                return;
            }

            // Settings["plugin"] names a plugin, and the setting of that same name lists the
            // fields it handles, separated by commas; for example, plugin=P with P=title,body
            // sends only title and body through it. The plugin may rewrite value, and the result
            // still falls through to the property assignment below.
            if (!string.IsNullOrEmpty(collect.Settings["plugin"]))
            {
                string name = collect.Settings["plugin"];
                string fields = collect.Settings[name];
                if (!string.IsNullOrEmpty(fields))
                {
                    if (StringHelper.InArray(field, fields.Split(','), true))
                    {
                        ICollectPlugin plugin = Assemblies.GetAssemblie(name) as ICollectPlugin;
                        if (plugin != null)
                        {
                            plugin.SetField(ref value, field, this.CurrentSrc, target, null);
                        }
                    }
                }
            }

            Hashtable properties = GetPropertyInfo();
            // Fields are matched to writable public properties of the entity type by lower-cased
            // name, so "Title" and "title" reach the same property; unknown fields are ignored.
            PropertyInfo p = properties[field.ToLower()] as PropertyInfo;
            if (p != null)
            {
                object objValue = value;
                // Common numeric and date types go through TypeParse. Guid and every other type
                // are converted directly, so a malformed Guid or unconvertible text throws and,
                // through Import's catch, stops the run.
                if (p.PropertyType == typeof(DateTime))
                    objValue = TypeParse.ToDateTime(value);
                else if (p.PropertyType == typeof(int))
                    objValue = TypeParse.ToInt(value);
                else if (p.PropertyType == typeof(Guid))
                    objValue = new Guid(value);
                else if (p.PropertyType == typeof(double))
                    objValue = TypeParse.ToDouble(value, 0);
                else if (p.PropertyType == typeof(decimal))
                    objValue = TypeParse.ToDecimal(value, 0);
                else if (p.PropertyType == typeof(float))
                    objValue = TypeParse.ToFloat(value, 0);
                else
                    objValue = Convert.ChangeType(objValue, p.PropertyType);
                p.SetValue(target, objValue, null);
            }

        }

        #endregion

        #region 清除替换

        private string ClearAd(string s)
        {
            string ret = s;
            // Each clear regex replaces its matches with nothing, in the order the lines were
            // given.
            foreach (Regex reg in cregs)
                ret = reg.Replace(ret, "");
            return ret;
        }

        private string EncodingConvert(string data)
        {
            string charSet = "";
            if (string.IsNullOrEmpty(charSet = (defaultValues["charset"])))
            {
                return data;
            }
            if (charSet.ToLower() == SiteConfig.GetConfig().Charset.ToLower())
            {
                return data;
            }

            Encoding sourceEncoding = Encoding.GetEncoding(charSet);
            Encoding destEncoding = Encoding.GetEncoding(SiteConfig.GetConfig().Charset);

            byte[] srcBytes = sourceEncoding.GetBytes(data);
            byte[] destBytes = Encoding.Convert(sourceEncoding, destEncoding, srcBytes);

            char[] destChars = new char[destEncoding.GetCharCount(destBytes, 0, destBytes.Length)];
            destEncoding.GetChars(destBytes, 0, destBytes.Length, destChars, 0);
            return new string(destChars);
        }
        #endregion

        #region 本地化图片
        /// <summary>
        /// This matches an img tag whose src ends in one of the listed image extensions. The \2
        /// back-reference requires the closing quote to equal the opening one captured by hhh,
        /// which may be empty for an unquoted src.
        /// </summary>
        private static string imgRegexp = "<img(?<Attributes1>[\\s\\S]*?)src=(?<hhh>['\"\"]?)(?<picture>[^\\[^>]*?\\.(?:gif|jpg|jpeg|jpe|png|bmp))\\2(?<Attributes2>[\\s\\S]*?)>";

        private string LocalImages(string s)
        {
            string ret = s;
            try
            {
                // Any exception from a download or a save aborts the whole Replace, and the catch
                // returns the original text, so no src in this value is rewritten, even for images
                // already saved.
                ret = Regex.Replace(s, imgRegexp, new MatchEvaluator(SaveImg), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            }
            catch { }
            return ret;
        }

        private string SaveImg(Match match)
        {
            string src = match.Groups["picture"].Value;

            // The src is used as the request address exactly as captured, so it must be an
            // absolute URL for the request to be created.
            HttpWebRequest hwReq = (HttpWebRequest)HttpWebRequest.Create(src);
            hwReq.Method = "GET";
            HttpWebResponse hwRes = (HttpWebResponse)hwReq.GetResponse();
            Stream resStm = hwRes.GetResponseStream();
            Image image;
            try
            {
                image = Image.FromStream(resStm);
            }
            catch
            {
                hwRes.Close();
                resStm.Close();
                throw;
            }

            // The "pic" default trims a border from every image. One number trims all four sides;
            // otherwise the values are top, right, bottom and left, and missing ones are 0. For
            // example, "pic=10" on a 200×100 image gives a 180×80 bitmap copied from the source
            // rectangle starting at (10,10).
            if (!string.IsNullOrEmpty(defaultValues["pic"]))
            {
                string[] nums = defaultValues["pic"].Split(',');
                int top = 0;
                int right = 0;
                int bottom = 0;
                int left = 0;
                if (nums.Length == 1)
                {
                    top = TypeParse.ToInt(nums[0], 0);
                    right = top;
                    bottom = top;
                    left = top;
                }
                else
                {
                    top = TypeParse.ToInt(nums[0], 0);
                    if (nums.Length > 1)
                    {
                        right = TypeParse.ToInt(nums[1], 0);
                    }
                    if (nums.Length > 2)
                    {
                        bottom = TypeParse.ToInt(nums[2], 0);
                    }
                    if (nums.Length > 3)
                    {
                        left = TypeParse.ToInt(nums[3], 0);
                    }
                }
                System.Drawing.Image objImage = new Bitmap(image.Width - left - right, image.Height - top - bottom);
                Graphics objGraphics = Graphics.FromImage(objImage);
                //通过以下的优化之处理图片可以更加清晰
                objGraphics.InterpolationMode = InterpolationMode.High;
                objGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                objGraphics.Clear(System.Drawing.Color.White);
                objGraphics.DrawImage(image, new Rectangle(0, 0, objImage.Width, objImage.Height), new Rectangle(left, top, objImage.Width, objImage.Height), System.Drawing.GraphicsUnit.Pixel);
                image = (Bitmap)objImage;
            }

            string uploadDir = SiteConfig.GetConfig().UploadfilesPath;
            if (!uploadDir.EndsWith("/")) uploadDir += "/";
            // Files are grouped into a year-and-month folder under the configured upload path, and
            // the folder is created on demand.
            uploadDir += DateTime.Now.ToString("yyyyMM");
            string dirPath = MContext.MapPath(uploadDir);
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
            string extension = System.IO.Path.GetExtension(src);
            bool knownExtension = IsImageExtension(extension);
            // An image with a known extension keeps its suffix and lets Save choose the format;
            // anything else is saved as PNG under a .png name.
            string strImageFilename = DateTime.Now.ToFileTime().ToString() + (knownExtension ? extension : ".png");
            if (knownExtension)
                image.Save(Path.Combine(dirPath, strImageFilename));
            else
                image.Save(Path.Combine(dirPath, strImageFilename), ImageFormat.Png);
            image.Dispose();
            hwRes.Close();
            resStm.Close();

            // Every occurrence of the original src inside this tag is replaced with the resolved
            // address of the saved file, and the rest of the tag is kept.
            return match.Value.Replace(src, Urls.ResolveUrl(uploadDir + "/" + strImageFilename));
        }

        /// <summary>
        /// GDI+ decoders list extensions as patterns such as "*.JPG;*.JPEG". Trimming '*' leaves
        /// the dotted form that Path.GetExtension returns, and the two are compared regardless of
        /// case.
        /// </summary>
        private static bool IsImageExtension(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return false;
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
            {
                foreach (string ext in codec.FilenameExtension.Split(';'))
                {
                    if (string.Equals(ext.TrimStart('*'), extension, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }
        #endregion

        Hashtable propertys;

        private Hashtable GetPropertyInfo()
        {
            // The table is built once per collecter from the channel node's Assembly type name and
            // then reused. This method is reached only for entity instances, because
            // NameValueCollection targets return earlier.
            if (propertys == null)
            {
                propertys = new Hashtable();
                Type type = Type.GetType(EntityConfig.GetConfig().FindNode(collect.ChannelIds).Assembly);
                PropertyInfo[] pArry = type.GetProperties();
                foreach (PropertyInfo p in pArry)
                {
                    if (p.CanWrite)
                        propertys.Add(p.Name.ToLower(), p);
                }
            }
            return propertys;
        }


        #region 私有变量
        private NameValueCollection defaultValues;	// 默认采集设置
        private CollectItem collect;		            // 采集项目
        private Meta.Contents.TextResources tr; //替换格式器
        private string nextUrl;
        private string nextpro;
        private string pagebreak;
        private string[] datafields;
        private string[] attfields;
        private string currentSrc = null;
        private IDataSource src = null;
        private static string expression = @"\{(?<value>[一-龥A-Za-z_]+?.*?)\}";
        private static string pattern = @"(?<${value}>.*?)";
        private static string commonexp = @" -- ";
        private static string commonpat = @".*?";
        #endregion
    }
}

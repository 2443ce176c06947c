/*
 * Describes one template file and moves its text between the record and disk. FilePath resolves
 * the theme folder once and keeps it, GetFileUrl appends FileName, and ReadFile, SaveFile and
 * DeleteFile all work on that path. Files are read and written with SiteConfig's Charset. An Id of
 * -1 marks a template not yet stored, which SaveFile checks so that it does not overwrite an
 * existing file.
 */
using System;
using System.Text;
using System.IO;
using Meta.Web;
using Meta;
using Meta.Web.Common;



namespace FendeVo
{
    /// <summary>
    /// 模版
    /// </summary>
    public class TemplatePage
    {
        /// <summary>
        /// -1 means the page has not been stored yet; SaveFile checks for it.
        /// </summary>
        private int id = -1;
        /// <summary>
        /// 页面Id
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private int themeId;
        /// <summary>
        /// 模版主题Id
        /// </summary>
        public int ThemeId
        {
            get { return themeId; }
            set { themeId = value; }
        }

        private int sortid = -1;
        /// <summary>
        /// 分类Id
        /// </summary>
        public int SortId
        {
            get { return sortid; }
            set { sortid = value; }
        }

        string name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        string filename;
        /// <summary>
        /// 模版文件名
        /// </summary>
        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        string page;
        /// <summary>
        /// 静态页名称
        /// </summary>
        public string StaticPage
        {
            get { return page; }
            set { page = value; }
        }
        
        string description;
        /// <summary>
        /// 说明
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Both dates default to the moment the object is built; Templates.Access refreshes
        /// ModifyDate on update.
        /// </summary>
        DateTime createdate = DateTime.Now;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate
        {
            get { return createdate; }
            set { createdate = value; }
        }
            
        DateTime modifydate = DateTime.Now;
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime ModifyDate
        {
            get { return modifydate; }
            set { modifydate = value; }
        }

        string content;
        /// <summary>
        /// 文件内容
        /// </summary>
        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        string filePath;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get
            {
                // Computed on first read and then kept, so later changes to ThemeId or FileName do
                // not move the path.
                if (filePath == null)
                {
                    filePath = Meta.Web.Configuration.GeneralConfig.GetValue("templatepath");
                    if (string.IsNullOrEmpty(filePath))
                    {
                        filePath = "~/template/";
                    }
                    string temppath = filePath;
                    // With no templatepath setting, a theme whose item code is "blue" and FileName
                    // "list.html", the result is ~/template/blue/ when that file exists there and
                    // ~/template/default/ otherwise; an unknown or negative theme goes straight to
                    // default.
                    if (themeId > -1)
                    {
                        EnumItem item = Enumerations.GetEnumItem(themeId);
                        if (item != null)
                        {
                            filePath = filePath + item.Code + "/";
                            if (!Utils.FileExist(filePath + FileName))
                            {
                                filePath = temppath + "default/";
                            }
                        }
                        else
                            filePath += "default/";
                    }
                    else
                        filePath += "default/";
                }
                return filePath;
            }
        }

        /// <summary>
        /// 是否静态页面
        /// </summary>
        public bool IsStaticPage
        {
            get
            {
                // A page counts as static when it has a static page name; BuildSite builds only
                // these.
                return !string.IsNullOrEmpty(page);
            }
        }

        /// <summary>
        /// Url
        /// </summary>
        public string GetFileUrl
        {
            get
            {
                return this.FilePath + this.FileName;
            }
        }

        /// <summary>
        /// 读取文件
        /// </summary>
        public void ReadFile()
        {
            string fileurl = GetFileUrl;
            // Reads with the site's Charset, so the file must be stored in that encoding to decode
            // correctly.
            this.Content = Meta.Controls.IncludeControl.GetStringFromFile(fileurl, SiteConfig.GetConfig().Charset);
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        public void SaveFile()
        {
            // The folder is created first, so the open below does not fail because the directory
            // is missing.
            string filepath = MContext.Current.MapPath(FilePath);
            if (!Directory.Exists(filepath))
            {
                Directory.CreateDirectory(filepath);
            }

            string fileurl = GetFileUrl;
            string filefullpath = MContext.Current.MapPath(fileurl);

            //如果为新增页模板，而且模板文件存在，则直接推出，不对存在的模板做任何操作
            if (this.Id == -1 && File.Exists(filefullpath))
                return;
            
            // Encodes with the same Charset that ReadFile uses, so saved text reads back unchanged
            // as long as the charset can represent every character in it.
            Encoding encoding = Encoding.GetEncoding(SiteConfig.GetConfig().Charset);
            byte[] data = encoding.GetBytes(Content);
            // FileMode.Create truncates an existing file, so an update replaces its whole content;
            // the finally block closes the stream even if the write throws.
            FileStream fs = File.Open(filefullpath, FileMode.Create);
            
            try
            {
                fs.Write(data, 0, data.Length);
            }
            finally
            {
                fs.Close();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void DeleteFile()
        {
            string fileurl = GetFileUrl;
            string filefullpath = MContext.Current.MapPath(fileurl);
            // File.Delete does not throw when the file is already gone, though it does when its
            // folder does not exist.
            File.Delete(filefullpath);
        }

    }
}

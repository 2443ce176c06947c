/*
 * Describes one template file and handles reading and writing it on disk. Its location comes from
 * the theme's dictionary path: GetFullName places it under "~/templets/", and GetFileName gives
 * the path relative to the theme's top folder. ReadFile, SaveFile and DeleteFile all map
 * GetFullName to a physical path. Reading and writing both use the charset from GeneratConfig.
 * SaveFile does not overwrite an existing file for a page whose id is still -1.
 */
using System;
using System.Text;
using Meta.Data;
using System.IO;
using Meta.Generating;

namespace Meta.Contents
{
    /// <summary>
    /// 模板页
    /// </summary>
    public class TemplatePage
    {
        /// <summary>
        /// 编号
        /// </summary>
        int id=-1;
        /// <summary>
        /// Starts at -1; SaveFile treats that value as a new page.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 模板的主题标识
        /// </summary>
        int themeId;
        public int ThemeId
        {
            get { return themeId; }
            set { themeId = value; }
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 模板文件名
        /// </summary>
        string filename;
        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }

        /// <summary>
        /// 静态化生成的文件
        /// </summary>
        string page;
        public string StaticPage
        {
            get { return page; }
            set { page = value; }
        }


        /// <summary>
        /// 功能说明
        /// </summary>
        string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        DateTime createdate = DateTime.Now;
        /// <summary>
        /// Both dates default to the time of construction unless set.
        /// </summary>
        public DateTime CreateDate
        {
            get { return createdate; }
            set { createdate = value; }
        }

        /// <summary>
        /// 修改时间
        /// </summary>
        DateTime modifydate = DateTime.Now;
        public DateTime ModifyDate
        {
            get { return modifydate; }
            set { modifydate = value; }
        }

        /// <summary>
        /// HTML页面
        /// </summary>
        string content;
        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public bool IsStaticPage
        {
            get 
            {
                // True whenever a static output file name is set.
                return !string.IsNullOrEmpty(page);
            }
        }


        /// <summary>
        /// 文件相对目录
        /// </summary>
        public string GetFileName
        {
            get 
            {
                EnumItem ds = Dictionarys.GetDDItem(ThemeId);
                // The theme item's path string, joined with "/".
                string path =Dictionarys.GetPathString(ds,true,"/");
                
                // A trailing slash is added so the file name can be appended and the IndexOf below
                // always finds a slash.
                if (!path.EndsWith("/"))
                {
                    path += "/";
                }

                // 为了实现可自定义模板目录
                path = path.Substring(path.IndexOf("/")+1);
                
                // The part up to and including the first "/" is dropped: "default/blue/" plus
                // "index.html" gives "blue/index.html", and "default/" gives just "index.html".
                return path + FileName;
            }
        }
        /// <summary>
        /// 文件绝对目录
        /// </summary>
        public string GetFullName
        {
            get 
            {
                EnumItem ds = Dictionarys.GetDDItem(ThemeId);
                // For example "~/templets/default/blue/index.html".
                string path = "~/templets/" + Dictionarys.GetPathString(ds, true, "/");

                if (!path.EndsWith("/"))
                {
                    path += "/";
                }
                return path + FileName;
            }
        }
        /// <summary>
        /// 读取
        /// </summary>
        public void ReadFile()
        {
            // Must use the same charset as SaveFile, or the text will not read back the same.
            this.Content = IOHelper.GetStringFromFile(GetFullName, GeneratConfig.GetConfig().Charset);
        
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        public void SaveFile()
        {
            string path = MContext.MapPath(GetFullName);
            // A new page (id -1) whose file already exists is left alone and nothing is written.
            if (id == -1 && File.Exists(path)) { 
                return;
            }

            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                // Creates any missing folders so that opening the file does not fail.
                Directory.CreateDirectory(dir);
            }
                

            //先把页面写成文件
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(GeneratConfig.GetConfig().Charset);
            
            // Encoded with the configured charset, the same one ReadFile uses.
            Byte[] buffer = encoding.GetBytes(this.Content);

            // Create truncates any existing file; write errors are passed on to the caller.
            FileStream fs = File.Open(path, FileMode.Create);

            try
            {
                fs.Write(buffer, 0, buffer.Length);
            }
            finally
            {
                // Closing in finally releases the handle even when Write throws.
                fs.Close();
            }
            
        }


        /// <summary>
        /// 删除文件
        /// </summary>
        public void DeleteFile()
        {
            string path = MContext.MapPath(GetFullName);
            if (File.Exists(path))
            {
                // A missing file is not an error.
                File.Delete(path);
            }
        }
    }
}

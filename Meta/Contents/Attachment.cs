/*
 * Stores the metadata of an uploaded file and derives the URLs used to reach it. FullName and
 * UploadFilename resolve FilePath in the same order: an absolute URI is returned unchanged, a path
 * starting with "/" is returned unchanged, and any other value is appended to a base path from
 * SiteConfig (FilesLink for viewing, UploadfilesPath for uploads). Vpath and Bpath build on
 * FullName by putting a "v_" or "b_" prefix in front of the file name. IsAbsoluteUri uses a
 * simpler check that looks only for "://".
 */
using System;
using System.IO;

namespace Meta.Contents
{
    /// <summary>
    /// 附件
    /// </summary>
    [Serializable]
    public class Attachment
    {
        int id;
        int userId;
        int ownerId;
        string fileName;
        string filepath;
        string description;
        int count;
        /// <summary>
        /// Defaults to the moment the object is constructed, unless the value is set afterwards.
        /// </summary>
        DateTime createDate = DateTime.Now;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        public int OwnerId
        {
            get { return ownerId; }
            set { ownerId = value; }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get { return filepath; }
            set { filepath = value; }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        public int DvCount
        {
            get { return count; }
            set { count = value; }
        }

        public string Vpath
        {
            get
            {
                string path = FullName;
                string name = Path.GetFileName(FullName);
                // For a FullName of "/files/x.jpg", this gives "/files/v_x.jpg".
                path = path.Replace(name, "v_" + name);
                return path;
            }
        }

        public string Bpath
        {
            get
            {
                string path = FullName;
                string name = Path.GetFileName(FullName);
                // Works like Vpath with a "b_" prefix; "/files/x.jpg" becomes "/files/b_x.jpg".
                path = path.Replace(name, "b_" + name);
                return path;
            }
        }

        /// <summary>
        /// 是否为绝对地址
        /// </summary>
        public bool IsAbsoluteUri
        {
            // A null or empty path is false; any path containing "://" counts as absolute.
            get { return !string.IsNullOrEmpty(FilePath) && FilePath.Contains("://"); }
        }

        /// <summary>
        /// 上传文件地址
        /// </summary>
        public string UploadFilename
        {
            get
            {
                try
                {
                    // A relative path makes the Uri constructor throw; the empty catch then lets
                    // control fall through to the checks below.
                    Uri uri = new Uri(FilePath);
                    if (uri.IsAbsoluteUri)
                    {
                        return FilePath;
                    }
                }
                catch { }

                if (FilePath.StartsWith("/"))
                {
                    return FilePath;
                }
                SiteConfig sc = SiteConfig.GetConfig();
                // A relative path is appended to the resolved upload folder; "img/a.jpg" becomes
                // that folder followed by "img/a.jpg".
                return Urls.ResolveUrl(sc.UploadfilesPath) + FilePath;
            }
        }

        /// <summary>
        /// 文件访问地址
        /// </summary>
        public string FullName
        {
            get
            {
                try
                {
                    // Uses the same resolution order as UploadFilename, with only the base path
                    // differing.
                    Uri uri = new Uri(FilePath);
                    if (uri != null && uri.IsAbsoluteUri)
                    {
                        return FilePath;
                    }
                }
                catch { }

                if (FilePath.StartsWith("/"))
                {
                    return FilePath;
                }
                SiteConfig sc = SiteConfig.GetConfig();
                // Relative paths are appended to the resolved FilesLink, so viewing and uploading
                // can point to different roots.
                return Urls.ResolveUrl(sc.FilesLink) + FilePath;
            }
        }
    }
}

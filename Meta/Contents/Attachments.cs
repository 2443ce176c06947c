/*
 * Static helpers for attachment records, which pass storage work on to ContentDataProvider.
 * AttAccess fills in the owner and creation time when needed, removes the physical file on delete,
 * and then hands the record and action to the provider. The lookup overloads turn string ids into
 * ints and all end in the int[] overload. GetAttachment wraps that overload for a single id.
 * CreateThumbnail writes a cut-style thumbnail beside the original file, with a prefixed file
 * name.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta.Passport;
using System.IO;
using System.Drawing;

namespace Meta.Contents
{
    public static class Attachments
    {
        public static int AttAccess(Attachment att, ActionType action)
        {
            // A negative UserId is treated as having no owner, so the current user and the current
            // time are stamped on the record before it is stored.
            if (att.UserId < 0)
            {
                att.CreateDate=DateTime.Now;
                att.UserId = Users.CurrentUser.UserId;
            }

            if (action == ActionType.Delete)//删除状态时，如果有物理文件，删除它
            {
                try
                {
                    // Only relative upload paths are mapped to a server disk path; absolute URIs
                    // are left alone. Any exception here is swallowed, so the provider call below
                    // still runs.
                    if (!att.IsAbsoluteUri)
                    {
                        string path = MContext.MapPath(att.UploadFilename);
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                }
                catch { }
            }
            // The provider call runs for every action, after any file removal, and its int result
            // is returned unchanged.
            return ContentDataProvider.Instance().AttAccess(att, action);
        }

        public static List<Attachment> GetAttachments(int[] ids)
        {
            return ContentDataProvider.Instance().GetAttachments(ids);
        }

        public static Attachment GetAttachment(int id)
        {
            List<Attachment> result = GetAttachments(new int[1] { id });

            // When the provider finds nothing, this returns null instead of throwing.
            return result.Count > 0 ? result[0] : null;
        }

        public static List<Attachment> GetAttachments(string ids)
        {
            // No pieces are skipped: each comma-separated piece goes through TypeParse.ToInt, so
            // "3,7" becomes {3, 7}.
            string[] arr = ids.Split(',');
            List<int> idlist = new List<int>();
            foreach (string s in arr)
            {
                idlist.Add(TypeParse.ToInt(s));
            }
            return GetAttachments(idlist.ToArray());
        }

        public static List<Attachment> GetAttachments(string[] ids)
        {
            List<int> idlist = new List<int>();
            foreach (string s in ids)
            {
                idlist.Add(TypeParse.ToInt(s));
            }
            return GetAttachments(idlist.ToArray());
        }

        /// <summary>
        /// 创建缩略图
        /// </summary>
        /// <param name="att"></param>
        /// <param name="prefix"></param>
        /// <param name="size"></param>
        public static void CreateThumbnail(Attachment att, string prefix, Size size)
        {
            string fpath = att.FullName;
            string fname = Path.GetFileName(fpath);
            // The file name is replaced by the prefixed name inside the full path, e.g.
            // "/up/a.jpg" with prefix "s_" gives "/up/s_a.jpg".
            string newfile = fpath.Replace(fname, prefix + fname);
            PageHelper.CreateThumbnail(fpath,
               size.Width,
               size.Height,
               ThumbnailStyle.Cut,
               newfile);
        }
    }
}

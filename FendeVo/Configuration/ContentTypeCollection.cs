/*
 * Typed list of ContentType entries built on CollectionBase. Removing an entry also deletes its
 * page and control files from disk. Entries can be found by position, by Code ignoring case, or by
 * ID from inside the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Meta.Web;
using Meta;
using Meta.Diagnostics;
using Meta.Web.Common;

namespace FendeVo.Configuration
{
    [Serializable]
    public class ContentTypeCollection : System.Collections.CollectionBase
    {
        public virtual void Add(int index, ContentType contentType)
        {
            InnerList.Insert(index, contentType);
        }

        public virtual void Add(ContentType contentType)
        {
            InnerList.Add(contentType);
        }
        public virtual void Remove(ContentType contentType)
        {

            // Files listed in Pages are deleted under the page path and those in Controls under
            // the control path, before the entry leaves the list. If a delete throws, the entry
            // stays in the list.
            DelFile(contentType.Pages, ContentConfiguration.GetPagePath());
            DelFile(contentType.Controls, ContentConfiguration.GetControlPath());
            InnerList.Remove(contentType);
        }
        /// <summary>
        /// file is a bar-separated list of names under path. Names are not trimmed, so "a.aspx|
        /// b.aspx" looks for " b.aspx". Missing files are skipped, and null or empty input does
        /// nothing.
        /// </summary>
        private void DelFile(string file,string path)
        {
            if (!string.IsNullOrEmpty(file))
            {
                string[] fileNames = file.Split('|');
                foreach (string f in fileNames)
                {
                    // The path and the name are joined with "/" and mapped to a physical file
                    // through the current MContext.
                    string tr = MContext.Current.MapPath(path + "/" + f);
                   
                    if (System.IO.File.Exists(tr))
                    {
                        System.IO.File.Delete(tr);
                    }

                   
                }
            }

        }
        public ContentType this[int index]
        {
            get { return (ContentType)InnerList[index]; }
            set { InnerList[index] = value; }
        }

        public ContentType this[string name]
        {

            get
            {
                // Compares the lowercased Code with the lowercased name. The first match wins, and
                // null means no match.
                foreach (ContentType ct in List)
                {
                    if (ct.Code.ToLower() == name.ToLower())
                    {
                        return ct;
                    }
                }
                return null;
            }
        }

        internal ContentType Get(int id)
        {
            // Returns the first entry whose ID equals id, or null; later entries with the same ID
            // are never reached.
            foreach (ContentType ct in List)
            {
                if(ct.ID ==id)
                {
                    return ct;
                }
            }
            return null;
        }

    }
}

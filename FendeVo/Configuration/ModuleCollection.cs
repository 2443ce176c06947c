/*
 * Keeps an ordered list of Module objects that can be read by position or by a case-insensitive
 * code. Removing a module also deletes its page and control files from disk before dropping it
 * from the list. Those files are resolved through the current context's MapPath, so removal needs
 * a live request context.
 */
#region Using
using System;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using Meta.Web.Configuration;
using Meta.Web.Security;
using Meta.Passport;
using S = System.IO;
using System.Xml.Serialization;
#endregion

namespace FendeVo.Configuration
{
    /// <summary>
    /// The ModuleCollection type implements a specialized collection that can 
    /// be accessed by index of name.
    /// </summary>
    [Serializable()]
    public class ModuleCollection : System.Collections.CollectionBase
    {
        public virtual void Add(int index, Module module)
        {
            InnerList.Insert(index, module);
        }
        public virtual void Add(Module module)
        {
            InnerList.Add(module);
        }
        public Module this[int index]
        {
            get
            {
                return (Module)InnerList[index];
            }
            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// The files are deleted before the list entry is removed, so if a delete throws, the
        /// module stays in the list.
        /// </summary>
        public virtual void Remove(Module module)
        {
            //remove file
            DelFile(module.Pages, ModuleConfiguration.GetPagePath());
            DelFile(module.Controls, ModuleConfiguration.GetControlPath());

            InnerList.Remove(module);
        }

        /// <summary>
        /// file is a bar-separated list of names relative to path; null or empty does nothing,
        /// and missing files are skipped.
        /// </summary>
        private void DelFile(string file, string path)
        {
            if (!string.IsNullOrEmpty(file))
            {
                // Each name is appended to the folder after a slash: path "/pages" with
                // "a.aspx|b.aspx" maps "/pages/a.aspx" and "/pages/b.aspx".
                string[] files = file.Split('|');
                string tmp;
                foreach (string f in files)
                {
                    tmp = MContext.Current.MapPath(path + "/" + f);
                    if (S.File.Exists(tmp))
                    {
                        S.File.Delete(tmp);
                    }
                }
            }
        }

        /// <summary>
        /// Indexer name
        /// </summary>
        public Module this[string code]
        {
            get
            {
                // Both sides are lowercased, so "News" finds a module coded "news". The first
                // match in list order wins, and no match returns null.
                foreach (Module module in this.List)
                {
                    if (module.Code.ToLower() == code.ToLower())
                    {
                        return module;
                    }
                }
                return null;
            }
        }

    }
}

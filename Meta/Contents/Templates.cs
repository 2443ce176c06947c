/*
 * Static helpers that keep template records in step with the files under ~/templets. Access writes
 * or deletes the template file and then records the action through ContentDataProvider. Search
 * reconciles one theme's pages and sub-theme items with its folder. SearchTheme reconciles the
 * top-level theme items with the folders under ~/templets. GetTemplate gives a template path with
 * a fallback folder.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Web;
using Meta.Data;
using Meta.Generating;
using Meta.Diagnostics;

namespace Meta.Contents
{
    public class Templates
    {
        #region 模版操作
        public static void Access(TemplatePage page, ActionType action)
        {
            // The file step comes first: Remove deletes the file and every other action saves it.
            if (action == ActionType.Remove)
            {
                page.DeleteFile();
            }
            else
            {
                page.SaveFile();
            }
            if (action == ActionType.Modify)
            {
                // The date is set before the provider call, so the stored record carries the new
                // modify date.
                page.ModifyDate = DateTime.Now;
            }

            ContentDataProvider.Instance().TemplateAccess(page, action);
        }

        public static TemplatePage GetTemplatePage(int id)
        {
            TemplatePage tp = ContentDataProvider.Instance().GetTemplatePage(id);
            // Loads the record and then reads its file into the page.
            tp.ReadFile();
            return tp;
        }

        public static List<TemplatePage> GetTemplatePages(int themeId)
        {
            return GetTemplatePages(themeId, false);
        }

        public static List<TemplatePage> GetTemplatePages(int themeId, bool childs)
        {
            // childs is passed through to the provider unchanged.
            return ContentDataProvider.Instance().GetTemplatePages(themeId, childs);
        }

        public static bool InStaticArray(List<TemplatePage> array, TemplatePage vst)
        {
            // Compares ignoring case and only against entries flagged IsStaticPage:
            // "/News/index.html" matches "/news/index.html".
            string vstPageUrl = vst.StaticPage.ToLower();
            foreach (TemplatePage item in array)
            {
                if (item.IsStaticPage && item.StaticPage.ToLower() == vstPageUrl)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        public static string TemplatePath(int themeId)
        {
            // Returns TemplateHelper.GetTemplatePath.
            return TemplateHelper.GetTemplatePath;
        }

        public static string GetTemplate(string template, string defaultPath)
        {
            string virtualPath = TemplateHelper.GetTemplate(template);
            // The resolved template is used when its file exists. Otherwise the name is joined to
            // defaultPath with one slash: "/t" or "/t/" with "a.htm" both give "/t/a.htm".
            if (IOHelper.FileExist(virtualPath))
            {
                return virtualPath;
            }
            if (!defaultPath.EndsWith("/"))
            {
                return defaultPath + "/" + template;
            }
            return defaultPath + template;
        }

        /// <summary>
        /// 查找模版
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="themeId"></param>
        /// <returns></returns>
        public static bool Search(string ex, int themeId)
        {
            // ex is a comma-separated list of file extensions without dots, which the check below
            // compares against.
            string[] exs = ex.Split(',');
            List<TemplatePage> pages = GetTemplatePages(themeId);
            EnumItem theme = Dictionarys.GetDDItem(themeId);
            //删掉无法
            foreach (TemplatePage page in pages)
            {
                // Records whose file is gone are removed through Access, which also calls
                // DeleteFile for them.
                string vfile = MContext.MapPath(page.GetFullName);
                if (!File.Exists(vfile))
                {
                    Access(page, ActionType.Remove);
                }
            }

            List<EnumItem> items = Dictionarys.GetChilds("theme", themeId);
            foreach (EnumItem item in items)
            {
                // Child theme items whose folder no longer exists are removed.
                string vpath = MContext.MapPath("~/templets/" + Dictionarys.GetPathString(item, true, "/"));
                if (!Directory.Exists(vpath))
                {
                    DataHelper.Execute(item, ActionType.Remove);
                }
            }

            string vpath1 = MContext.MapPath("~/templets/" + Dictionarys.GetPathString(theme, true, "/"));
            // The pruning above runs even when the theme folder is missing and the method returns
            // false.
            if (Directory.Exists(vpath1))
            {
                string[] ds = Directory.GetDirectories(vpath1);
                foreach (string s in ds)
                {
                    string code = "";
                    // A subfolder with no matching child item becomes a new theme item under
                    // themeId.
                    if (!InThemes(s, items, ref code))
                    {
                        DataHelper.Execute(new EnumItem { Code = code, EnumType = "theme", ParentId = themeId }, ActionType.Create);
                    }
                }
                // Clears the cached theme enum so the next read sees the added items.
                MCache.Remove("enum-theme");

                string[] fs = Directory.GetFiles(vpath1);
                foreach (string vfile in fs)
                {
                    string vex = Path.GetExtension(vfile);
                    // TrimStart strips the dot; a file with no extension gives "" and is skipped.
                    if (StringHelper.InArray(vex.TrimStart('.'), exs, true))
                    {
                        // A file with a listed extension and no record of the same name, ignoring
                        // case, gets a new page record.
                        if (!InTemplates(vfile, pages))
                        {
                            TemplatePage page = new TemplatePage();
                            page.Name = Path.GetFileNameWithoutExtension(vfile);
                            page.CreateDate = DateTime.Now;
                            page.FileName = Path.GetFileName(vfile);
                            page.ThemeId = themeId;
                            // "_about.html" has Name "_about", which gives StaticPage
                            // "/about/index.html".
                            if (page.FileName.StartsWith("_"))
                            {
                                page.StaticPage = "/" + page.Name.Substring(1) + "/index.html";
                            }
                            else
                            {
                                string[] fns = page.FileName.Split('.');
                                // "news.list.html" splits into three parts and gives
                                // "/news/list.html". A two-part name like "index.html" leaves
                                // StaticPage unset.
                                if (fns.Length > 2)
                                {
                                    for (int i = 0; i < fns.Length - 1; i++)
                                    {
                                        page.StaticPage += "/" + fns[i];
                                    }
                                    page.StaticPage += ".html";
                                }
                            }
                            Access(page, ActionType.Create);
                        }
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the last segment of a folder path as the code and returns it through
        /// code. The comparison ignores case.
        /// </summary>
        private static bool InThemes(string dir, List<EnumItem> list, ref string code)
        {
            string[] dirs = dir.Split(Path.DirectorySeparatorChar);
            // For example, a folder path ending in "blue" gives code "blue".
            code = dirs[dirs.Length - 1];
            foreach (EnumItem item in list)
            {
                if (item.Code.ToLower() == code.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        private static bool InTemplates(string vfile, List<TemplatePage> list)
        {
            // Compares the file name only, ignoring case, against this theme's records.
            string vname = Path.GetFileName(vfile);
            foreach (TemplatePage item in list)
            {
                if (item.FileName.ToLower() == vname.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The theme list shared by SearchTheme and the one-argument InThemes. It is loaded on
        /// first use if SearchTheme has not filled it.
        /// </summary>
        static List<EnumItem> themes;
        /// <summary>
        /// 查找所有模版
        /// </summary>
        /// <returns></returns>
        public static bool SearchTheme()
        {
            string s = MContext.MapPath("~/templets");
            if (Directory.Exists(s))
            {
                string[] ds = Directory.GetDirectories(s);
                // The theme list is read again on each search, so themes added by the last one count.
                themes = Dictionarys.GetDDEnums("theme");
                foreach (EnumItem item in themes)
                {
                    // The folder of a theme is root/code.
                    if (!StringHelper.InArray(Path.Combine(s, item.Code), ds, true))
                    {
                        DataHelper.Execute(item, ActionType.Remove);
                    }
                }
                foreach (string dir in ds)
                {
                    // GetFileNameWithoutExtension gives the last folder segment and drops anything
                    // from its last dot: "blue.v2" gives "blue".
                    string code = Path.GetFileNameWithoutExtension(dir);
                    // A folder named "aspx" always counts as known, so it never becomes a theme.
                    if (!InThemes(code))
                    {
                        EnumItem item = new EnumItem();
                        item.EnumType = "theme";
                        item.Code = code;
                        DataHelper.Execute(item, ActionType.Create);
                        // Clears the cache after each new theme, and again after the loop.
                        MCache.Remove("enum-" + item.EnumType);
                    }
                }
                MCache.Remove("enum-theme");
                return true;
            }
            return false;
        }

        private static bool InThemes(string s)
        {
            if (s.ToLower() == "aspx")
            {
                return true;
            }
            if (themes == null)
            {
                themes = Dictionarys.GetDDEnums("theme");
            }
            foreach (EnumItem item in themes)
            {
                // code is already a bare folder name here, so splitting on backslashes gives it
                // back unchanged.
                string[] dirs = s.Split('\\');
                string code = dirs[dirs.Length - 1];
                if (code.ToLower() == item.Code.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Keeps template files in step with their stored records and resolves template paths for
 * rendering. Access writes or removes the file before the provider call, and GetTemplatePage loads
 * a record and then its file text. GetTemplate picks the current theme's copy of a file and falls
 * back to the default theme folder.
 */
using System;
using System.Collections.Generic;
using Meta.Web;
using Meta;
using Meta.Web.Common;


namespace FendeVo
{
	/// <summary>
	/// 模板类
	/// </summary>
	public class Templates
    {

        #region 模版设置
        /// <summary>
        /// 模版设置
        /// </summary>
        /// <param name="page"></param>
        /// <param name="action"></param>
        public static void Access(TemplatePage page,ObjectAction action)
        {
            // Delete removes the file, and every other action writes it; a create for a file that
            // already exists leaves that file as it is.
            if (action == ObjectAction.Delete)
                page.DeleteFile();
            else
                page.SaveFile();
            // ModifyDate is set before the provider call, so the stored record gets the new time.
            if (action == ObjectAction.Update)
                page.ModifyDate = DateTime.Now;
            CMSDataProvider.Instance().TemplateAccess(page, action);
        }

        /// <summary>
        /// 获取模版
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static TemplatePage GetTemplatePage(int id)
        {
            TemplatePage page = CMSDataProvider.Instance().GetTemplatePage(id);
            page.ReadFile();
            return page;
        }
        /// <summary>
        /// 获取分类下的模板列表
        /// </summary>
        /// <param name="themeId">主题Id</param>
        /// <param name="sortId">分类Id</param>
        /// <returns></returns>
        public static List<TemplatePage> GetTemplatePages(int themeId,int sortId)
        {
            // Returns records only; unlike GetTemplatePage, no file is read, so Content stays
            // unset.
            return CMSDataProvider.Instance().GetTemplatePages(themeId,sortId);
        }


        /// <summary>
        /// 判断模板是否在此队列中
        /// </summary>
        /// <param name="array"></param>
        /// <param name="vst"></param>
        /// <returns></returns>
        public static bool InStaticArray(List<TemplatePage> array, TemplatePage vst)
        {
            foreach (TemplatePage template in array)
            {
                // Compares static page names case-insensitively and skips templates without one,
                // so "Index.html" matches "index.html".
                if (template.IsStaticPage && template.StaticPage.ToLower() == vst.StaticPage.ToLower())
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 获取模板文件实际路径
        /// </summary>
        /// <param name="template"></param>
        /// <param name="defaultPath">默认路径</param>
        /// <returns></returns>
        public static string GetTemplate(string template,string defaultPath)
        {
            string filepath = Meta.Web.Configuration.GeneralConfig.GetValue("templatepath");
            if (string.IsNullOrEmpty(filepath))
            {
                filepath = "~/template/";//默认站点下面一级template目录
            }
            string temppath = filepath;
            int themeId = SiteConfig.Instance().TemplateTheme;
            if (themeId > -1)
            {
                EnumItem item = Enumerations.GetEnumItem(themeId);
                if (item != null)
                {
                    filepath = filepath + item.Code + "/";
                    // Same theme fallback as TemplatePage.FilePath, but the theme comes from
                    // SiteConfig.TemplateTheme and the check uses the requested file.
                    if (!Utils.FileExist(filepath + template))
                    {
                        filepath = temppath + "default/";
                    }
                }
                else
                    filepath += "default/";
            }
            else
                filepath += "default/";
            filepath += template;

            // For theme "red" and "news.html", the result is the red copy if it exists, else the
            // default copy if it exists, else defaultPath when one is given, and otherwise the
            // default-folder path even though no file exists there.
            if (!Utils.FileExist(filepath))
            {
                if (!string.IsNullOrEmpty(defaultPath))
                    return defaultPath;
                return temppath + "default/" + template;
            }
            return filepath;
        }
	}
}

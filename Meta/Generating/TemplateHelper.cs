namespace Meta.Generating
{
    /// <summary>
    /// 模板文件位置: 当前模板目录为 generat.config 的 TemplatePath
    /// </summary>
    public static class TemplateHelper
    {
        /// <summary>
        /// 当前模板目录(虚拟路径, 以 / 结尾)
        /// </summary>
        public static string GetTemplatePath
        {
            get
            {
                string path = GeneratConfig.GetConfig().TemplatePath;
                return path.EndsWith("/") ? path : path + "/";
            }
        }

        public static string GetTemplate(string template)
        {
            return GetTemplatePath + template;
        }

        /// <summary>
        /// 不以 ~ 或 / 开头的相对地址取模板目录下的文件
        /// </summary>
        public static string ResolveUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || url[0] == '~' || url[0] == '/' || StringHelper.IsAbsoluteUrl(url)) return url;
            return GetTemplate(url);
        }
    }
}

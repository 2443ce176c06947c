/*
 * Lists the smiley images. The configured smilies path is mapped to a folder on disk and every
 * file in it is read. Each file becomes an ImageAtt holding its name without extension and a URL
 * under the same path.
 */
using System.Collections.Generic;
using System.IO;

namespace Meta.Contents.Tags
{
    /// <summary>
    /// 表情
    /// </summary>
    public class Ems : Generating.Tags.DataList
    {
        public Ems(string expression)
            : base(expression)
        {
        }
        public Ems(string att, string par)
            : base(att, par)
        {
        }
        protected override object GetProvider()
        {
            string smp = Urls.ResolveUrl(SiteConfig.GetSmiliesPath());
            string realpath = MContext.MapPath(smp);
            // Directory.GetFiles throws if the folder does not exist.
            string[] files = Directory.GetFiles(realpath);
            List<ImageAtt> list = new List<ImageAtt>();
            foreach (string file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                // The URL always ends in .gif, so smile.png yields smp plus "smile.gif".
                list.Add(new ImageAtt(fileName, smp + fileName + ".gif"));
            }
            return list;
        }


    }
}

/*
 * Watermarker keeps an ordered list of Pattern objects and draws them onto images. Draw with a
 * Graphics and Rectangle draws every pattern in list order over the given area. The image
 * overloads skip images narrower or shorter than 160 pixels. Otherwise they draw on the image
 * itself and dispose their Graphics even when a pattern throws. The class is marked Serializable,
 * so the pattern list travels with it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
namespace Meta.Contents
{
    /// <summary>
    /// 水印管理器
    /// </summary>
    [Serializable]
    public class Watermarker
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Watermarker()
        {
            list = new List<Pattern>();
        }
        /// <summary>
        /// 索引器
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Pattern this[int index]
        {
            // Throws ArgumentOutOfRangeException outside 0 to Count - 1, as List indexing does.
            get { return this.list[index]; }
        }
        /// <summary>
        /// 索引器
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Pattern this[string name]
        {
            get
            {
                // Returns the first pattern with that exact name, so with duplicate names later
                // ones are unreachable here. Returns null when none matches.
                foreach (Pattern p in list)
                    if (p.Name == name)
                        return p;
                return null;
            }
        }
        /// <summary>
        /// 水印总数
        /// </summary>
        public int Count
        {
            get { return this.list.Count; }
        }
        /// <summary>
        /// 获得指定水印的索引位置
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public int IndexOf(Pattern p)
        {
            return this.list.IndexOf(p);
        }
        /// <summary>
        /// 添加水印模式
        /// </summary>
        /// <param name="p"></param>
        public void Add(Pattern p)
        {
            this.list.Add(p);
        }
        /// <summary>
        /// 移除水印模式
        /// </summary>
        /// <param name="p"></param>
        public void Remove(Pattern p)
        {
            this.list.Remove(p);
        }
        /// <summary>
        /// 移除指定的水印位置
        /// </summary>
        /// <param name="index"></param>
        public void Remove(int index)
        {
            this.list.RemoveAt(index);
        }
        /// <summary>
        /// 根据设定绘制水印
        /// </summary>
        /// <param name="g"></param>
        /// <param name="r"></param>
        public void Draw(Graphics g, Rectangle r)
        {
            // Patterns are painted in list order, so a later pattern is drawn over an earlier one.
            for (int i = 0; i < Count; i++)
                this[i].Draw(g, r);
        }

        /// <summary>
        /// 截取图片并绘制水印
        /// </summary>
        /// <param name="fileName">文件路径</param>
        public Image Draw(string fileName)
        {
            // The returned Image belongs to the caller. As with any Image.FromFile result, the
            // file stays open until the image is disposed.
            Image img = Image.FromFile(fileName);           

            // Small images come back unmarked; a 200×120 image is returned as loaded because its
            // height is under 160.
            if (img.Width < 160 || img.Height < 160)
                return img;

            Graphics g = Graphics.FromImage(img);
            RectangleF rec = g.ClipBounds;

            try
            {
                // The rectangle spans the whole image, so patterns position themselves against its
                // full size.
                Draw(g, new Rectangle(0,0,img.Width,img.Height));
            }
            finally
            {
                g.Dispose();
            }
            return img;
        }
        /// <summary>
        /// 绘制水印
        /// </summary>
        /// <param name="img"></param>
        public void Draw(Image img)
        {
            // The image is modified in place; images under 160 pixels in either dimension are left
            // untouched.
            if (img.Width < 160 || img.Height < 160)
                return;

            Graphics g = Graphics.FromImage(img);
            RectangleF rec = g.ClipBounds;

            try
            {
                Draw(g, new Rectangle(0, 0, img.Width, img.Height));
            }
            finally
            {
                g.Dispose();
            }
        }
        /// <summary>
        /// Created empty by the constructor, so Count is 0 and Draw does nothing until patterns are
        /// added.
        /// </summary>
        private List<Pattern> list;

    }
}

/*
 * Serves as the abstract base for image watermark patterns. It stores a name, position, size,
 * centring flags and alpha in protected fields, and each subclass supplies Draw to paint itself
 * with a Graphics onto a given rectangle. Middle and Center are documented to override
 * Width/Height and Left/Top, which Draw implementations must honour, since nothing here applies
 * it.
 */
using System;
using System.Xml.Serialization;
using Meta.Data;
using Meta;
using System.Drawing;

namespace Meta.Contents
{
    /// <summary>
    /// 图片水印
    /// </summary>
    [Serializable]
    public abstract class Pattern
    {
        protected string name;
        protected int _left;
        protected int _top;
        protected int _width;
        protected int _height;
        protected bool _middle; //width,height=-1
        protected bool _center; //left,top=-1

        /// <summary>
        /// Transparency value read by subclasses; no range is checked here.
        /// </summary>
        protected int _alpha;

        /// <summary>
        /// 绘图
        /// </summary>
        /// <param name="g"></param>
        /// <param name="r"></param>
        public  abstract void  Draw(Graphics g, Rectangle r);
        /// <summary>
        /// 名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }
        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }
        /// <summary>
        /// 宽
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        /// <summary>
        /// 居中,忽略Width,Height
        /// </summary>
        public bool Middle
        {
            get { return _middle; }
            set { _middle = value; }
        }
        /// <summary>
        /// 中心,忽略Left,Top
        /// </summary>
        public bool Center
        {
            get { return _center; }
            set { _center = value; }
        }
        /// <summary>
        /// 透明度
        /// </summary>
        public int Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
    }
}

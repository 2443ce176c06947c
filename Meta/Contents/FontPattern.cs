/*
 * Draws a text watermark onto a graphics surface within a given rectangle and can pick a font size
 * that fits the width. It places the text from the offsets, size and centering flags inherited
 * from Pattern.
 */
using System.Drawing;
using System.Drawing.Text;

namespace Meta.Contents
{
    /// <summary>
    /// 文字水印
    /// </summary>
    [System.Serializable]
    public class FontPattern : Pattern
    {
        bool autoSize = false;
        string draString = "synology.com";
        Font font = new Font("宋体", 9);
        Color foreColor = Color.Black;
        /// <summary>
        /// 水印文字
        /// </summary>
        public string DrawString
        {
            get { return draString; }
            set { draString = value; }
        }
        /// <summary>
        /// 前景色
        /// </summary>
        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }
        /// <summary>
        /// 字体
        /// </summary>
        public Font Font
        {
            get { return font; }
            set { font = value; }
        }
        /// <summary>
        /// 自动大小
        /// </summary>
        public bool AutoSize
        {
            get { return autoSize; }
            set { autoSize = value; }
        }
        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        public override void Draw(Graphics g, Rectangle rect)
        {
            try
            {
                int imgWidth = rect.Width;
                int imgHeight = rect.Height;

                switch (this.AutoSize)
                {
                    // Tries bold Arial at 16, 14, 12, 10, 8, 6 and 4 points and stops at the first
                    // whose measured width is below the rectangle width; if none fits, the 4-point
                    // font is kept.
                    case true:
                        int[] sizes = new int[] { 16, 14, 12, 10, 8, 6, 4 };
                        Font crFont = null;
                        SizeF crSize = new SizeF();
                        for (int i = 0; i < 7; i++)
                        {
                            crFont = new Font("arial", sizes[i], FontStyle.Bold);
                            crSize = g.MeasureString(draString, crFont);
                            if ((ushort)crSize.Width < (ushort)imgWidth)
                                break;
                        }
                        // Writing through the property replaces the stored font, so the chosen
                        // size stays in effect after this call.
                        Font = crFont;
                        break;
                }

                SizeF sf = g.MeasureString(draString, font);

                // A zero width or height means the measured text size plus one pixel is used
                // instead.
                int width = (this._width == 0 ? (int)sf.Width + 1 : this._width);
                int height = this._height == 0 ? (int)sf.Height + 1 : this._height;
                int left = this._left;
                int top = this._top;

                if (_center)
                {
                    left = (rect.Width - width) / 2;
                }
                else if (left < 0)
                {
                    // A negative left offset counts from the right edge: a 400-wide rectangle, an
                    // offset of -10 and a width of 100 give left 290.
                    left = rect.Width + this._left - width;
                }
                if (_middle)
                {
                    top = (rect.Height - height) / 2;
                }
                else if (_top < 0)
                {
                    // The same rule applies vertically, so a negative top is measured up from the
                    // bottom edge.
                    top = rect.Height + top - height;
                }

                // Alpha is scaled by 2.25 and truncated, so an Alpha of 40 gives an alpha channel
                // of 90.
                SolidBrush b = new SolidBrush(Color.FromArgb((int)(2.25 * Alpha), ForeColor));
                // A width or height of -1 draws at a point with no layout rectangle, so the text
                // is neither wrapped nor clipped.
                if (this._width == -1 || this._height == -1)
                {
                    g.DrawString(draString, font, b, left, top);
                }
                else
                {
                    Rectangle rec = new Rectangle(left, top, width, height);
                    g.DrawString(draString, font, b, rec);
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
    }
}

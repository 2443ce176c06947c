/*
 * Applies the site's configured watermark to an image, then draws it through Watermarker. Type 1
 * uses a picture from the watermarks folder and type 0 uses text in a configured font. The status
 * setting decides where the watermark is placed.
 */
using System;
using System.Drawing;
using Meta.Contents;

namespace FendeVo
{
    public class Watermarks
    {
        /// <summary>
        /// Set once, when the class is first used; if SiteConfig.Instance later returns another
        /// object, this class keeps reading the first one.
        /// </summary>
        static SiteConfig setting = SiteConfig.Instance();

        public static bool Watermark
        {
            get
            {
                // True only for types above zero, so type 0, which DoWatermark draws as text,
                // gives false here.
                return setting.WatermarkType > 0;
            }
        }

        public static void DoWatermark(Image image)
        {
            // Only type -1 skips drawing.
            if (setting.WatermarkType == -1)
            {
                return;
            }
            Pattern pattern = null;

            if (setting.WatermarkType == 1)
            {
                pattern = new ImagePattern();
                ImagePattern ip = (ImagePattern)pattern;

                ip.Image=Image.FromFile(Meta.MContext.Current.MapPath("~/watermarks/" + setting.WatermarkPic));

            }

            else if (setting.WatermarkType == 0)
            {
                pattern = new FontPattern();
                ((FontPattern)pattern).Font = new Font(setting.WatermarkFontName, setting.WatermarkFontSize);
                ((FontPattern)pattern).DrawString = setting.WatermarkText;
            }
         
           
            try
            {
                // Status values 1 to 4 set offsets of (10,10), (-10,10), (10,-10) and (-10,-10);
                // any other value keeps the pattern's default position.
                if (setting.WatermarkStatus == 1)
                {
                    pattern.Left = 10;
                    pattern.Top = 10;
                }
                else if (setting.WatermarkStatus == 2)
                {
                    pattern.Left = -10;
                    pattern.Top = 10;
                }
                else if (setting.WatermarkStatus == 3)
                {
                    pattern.Left = 10;
                    pattern.Top = -10;
                   
                }
                else if (setting.WatermarkStatus == 4)
                {
                    pattern.Left = -10;
                    pattern.Top = -10;
                }
                
                Watermarker wmarker = new Watermarker();
                wmarker.Add(pattern);

                wmarker.Draw(image);

            }
            catch(Exception err)
            {
                throw err;
            }
        }

    }
}

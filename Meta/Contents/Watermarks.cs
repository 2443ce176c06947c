/*
 * Applies the site's configured watermark to an image. Watermark is true only when WatermarkType
 * is above 0, so type 0 (text) reads false, though DoWatermark still draws text for that type.
 * DoWatermark reads SiteConfig and builds an image pattern (type 1) or a text pattern (type 0). It
 * then sets the pattern's offsets from WatermarkStatus and its Alpha from WatermarkTransparency,
 * and passes the image to Watermarker.Draw. Any exception in those steps is logged, not thrown.
 */
using System;
using Meta.Diagnostics;
using System.Drawing;
using Meta.Passport;
using System.IO;
using Meta.Platform.ComponentModel;

namespace Meta.Contents
{
    public class Watermarks
    {
        public static bool Watermark
        {
            get
            {
                return SiteConfig.GetConfig().WatermarkType > 0;
            }
        }

        /// <summary>
        /// 增加水印
        /// </summary>
        /// <param name="image"></param>
        public static void DoWatermark(System.Drawing.Image image)
        {
            SiteConfig config = SiteConfig.GetConfig();

            // Only -1 returns here. Any type other than 0 or 1 leaves pa null, so the later pa
            // access throws and the error is logged at the catch.
            if (config.WatermarkType == -1)
            {
                return;
            }

            Pattern pa = null;
            try
            {
                if (config.WatermarkType == 1)
                {
                    string img = MContext.MapPath(config.WatermarkPic);
                    // A missing watermark file is logged, and the method returns without drawing.
                    if (!File.Exists(img))
                    {
                        Log.WriteErrorX("未找到水印图片:" + img);
                        return;
                    }
                    pa = new ImagePattern();
                    ImagePattern pat = pa as ImagePattern;
                    pat.Image = System.Drawing.Image.FromFile(MContext.MapPath(config.WatermarkPic));

                    if (!string.IsNullOrEmpty(config.WatermarkColor))
                    {
                        // Color text that FromHtml cannot parse is ignored, leaving ColorKey as it
                        // was.
                        try
                        {
                            pat.ColorKey = System.Drawing.ColorTranslator.FromHtml(config.WatermarkColor);
                        }
                        catch
                        {
                        }
                    }
                }
                else if (config.WatermarkType == 0)
                {
                    pa = new FontPattern();
                    (pa as FontPattern).Font = new Font(config.WatermarkFontName, config.WatermarkFontSize);
                    (pa as FontPattern).DrawString = config.WatermarkText;
                    if (!string.IsNullOrEmpty(config.WatermarkColor))
                    {
                        try
                        {
                            (pa as FontPattern).ForeColor = System.Drawing.ColorTranslator.FromHtml(config.WatermarkColor);
                        }
                        catch
                        {
                        }
                    }
                }

                // Status 1 to 4 give offsets (10,10), (-10,10), (10,-10) and (-10,-10); any other
                // status leaves Left and Top at the pattern's defaults.
                if (config.WatermarkStatus == 1)
                {
                    pa.Left = 10;
                    pa.Top = 10;
                }
                else if (config.WatermarkStatus == 2)
                {
                    pa.Left = -10;
                    pa.Top = 10;

                }
                else if (config.WatermarkStatus == 3)
                {
                    pa.Left = 10;
                    pa.Top = -10;
                }
                else if (config.WatermarkStatus == 4)
                {
                    pa.Left = -10;
                    pa.Top = -10;

                }
                // WatermarkTransparency is copied as Alpha without any conversion.
                pa.Alpha = config.WatermarkTransparency;

                Watermarker md = new Watermarker();
                md.Add(pa);
                md.Draw(image);
            }
            catch (Exception ex)
            {
                Log.WriteErrorX("水印出错:" + ex.Message);
            }
        }
    }
}

/*
 * Represents a discount coupon content item and renders a printable preview image for it. The item
 * holds the discount text, usage notes, an expiry date and an attachment reference for a logo.
 * Sample() draws the serial code, the logo, the title, the discount and the notes onto a template
 * JPEG, going top to bottom. It returns the result as a BMP in a memory stream, or a stream
 * already found in the cache. UserPro lazily resolves and keeps the owner's profile.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Web;
using System.Reflection;
using System.Security.Cryptography;

using Meta;
using Meta.Data;
using Meta.Passport;
using Meta.Contents;
using Meta.Diagnostics;
using System.IO;

namespace Meta.Member
{
    public class Coupon : Content {
        /// <summary>
        /// Plain stored value exposed through BingType; nothing in this class reads it.
        /// </summary>
        private int bingType;
        //金额
        private string discount;
        //图片地址
        private string img;
        private string body;
        /// <summary>
        /// Defaults to one month after the object is constructed.
        /// </summary>
        private DateTime exptime = DateTime.Now.AddMonths(1);
        /// <summary>
        /// Caches the attachment looked up by ImageUrl, so repeated reads query Attachments only
        /// once.
        /// </summary>
        private Attachment tia;
        /// <summary>
        /// Lazily filled by UserPro and then reused for the object's lifetime.
        /// </summary>
        private Member profile;

        /// <summary>
        /// 优惠额度
        /// </summary>
        public string Discount { get { return this.discount; } set { this.discount = value; } }
        /// <summary>
        /// 优惠期限
        /// </summary>
        public DateTime Exptime { get { return this.exptime; } set { this.exptime = value; } }
        /// <summary>
        /// 绑定状态
        /// </summary>
        public int BingType { get { return bingType; } set { bingType = value; } }
        /// <summary>
        /// 引用附件
        /// </summary>
        public string Img { get { return this.img; } set { this.img = value; } }
        /// <summary>
        /// 使用须知
        /// </summary>
        public string Body { get { return this.body; } set { this.body = value; } }
        public string ImageUrl {
            get {
                // Img is converted to an attachment id; only a positive id triggers a lookup, and
                // otherwise the result is an empty string.
                int pic = TypeParse.ToInt(this.img);
                if (pic > 0) {
                    if (tia == null) tia = Attachments.GetAttachment(pic);
                    if (tia != null) {
                        return tia.FullName;
                    }
                }
                return "";
            }
        }

        public override bool AllowExtend
        {
            get
            {
                return true;
            }
        }

        public override string ContentType
        {
            get
            {
                return "coupon";
            }
        }

        /// <summary>
        /// 生成优惠券样本的数据流
        /// </summary>
        /// <returns></returns>
        public Stream Sample()
        {
            
            // The cache key is derived from ContentId; on a hit, the whole drawing block below is
            // skipped.
            MemoryStream ms = MCache.Get("coupon_" + ContentId) as MemoryStream;
             if (ms == null) {

                // The template folder comes from the "resxpath" app setting and is mapped to a
                // physical path before coupon.jpg is loaded from it.
                string resxpath = Locations.Fomat(MetaConfig.GetSection("appsettings").Get("resxpath"));
                string mpath = MContext.MapPath(resxpath);
                 //生成新图
                Image imgb = Image.FromFile(mpath + @"\coupon.jpg");
                //创建Graphics
                Graphics g = Graphics.FromImage(imgb);
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                StringFormat sf = new StringFormat();
                //制造编码

                int fhheight = 70;
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                Font font = new Font("Arial", 12);
                SolidBrush brush = new SolidBrush(System.Drawing.Color.White);

                // Builds a serial from the owning content's Id padded to 6 digits and this item's
                // Id padded to 8. For example, ids 12 and 345 give "NO:000012-00000345", drawn
                // centred in the top 206×16 strip.
                string code = "NO:"+(this.AdminObj as Content).Id.ToString("000000") + "-" + this.Id.ToString("00000000");
                g.DrawString(code, font, brush, new RectangleF(0, 0, 206, 16), sf);

                //制造logo
                try {
                    //绘制图片
                    if (!String.IsNullOrEmpty(ImageUrl)) {
                        // Any failure loading or drawing the logo is logged in the catch below,
                        // and rendering continues without it.
                        using (Image newLogo = Image.FromFile(MContext.MapPath(ImageUrl))) {
                        // Scales the logo to a fixed 40 px height with its aspect ratio kept. For
                        // example, a 200×80 logo gives nsfh 2, a width of 100, and an x of
                        // (206-100)/2 = 53.
                        float nsfh = newLogo.Height / 40f;
                        int cheight = (int)(newLogo.Width / nsfh);
                       
                        g.DrawImage(newLogo, new Rectangle((206 - cheight) / 2, 30, cheight, 40), new Rectangle(0, 0, newLogo.Width, newLogo.Height), GraphicsUnit.Pixel);
                        }
                    }
                } catch (Exception err) {
                    Log.WriteErrorX(err.ToString());
                }
               
                //标题
                font = new Font("黑体", 24);
                brush = new SolidBrush(System.Drawing.Color.Black);
                SizeF sizef = g.MeasureString(this.Subject, font, 200);
                // fhheight starts at 70, and each block advances it by its measured height plus 10
                // px, so the title, discount and notes stack without overlapping.
                g.DrawString(this.Subject, font, brush, new RectangleF(23, fhheight, 170, (int)sizef.Height), sf);
                fhheight += (int)sizef.Height + 10;

                //优惠
                font = new Font("黑体", 14);
                sizef = g.MeasureString(this.Discount, font, 200);
                g.DrawString(this.Discount, font, brush, new RectangleF(23, fhheight, 170, (int)sizef.Height), sf);
                fhheight += (int)sizef.Height + 10;

                // The notes are left- and top-aligned, unlike the centred title and discount above
                // them.
                sf.Alignment = StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Near;

                //说明
                font = new Font("宋体", 12);
                // The notes box runs from the current offset down to y = 370, so its height
                // shrinks as the title and discount take more room.
                g.DrawString(this.Body, font, brush, new RectangleF(20, fhheight, 176, 370 - fhheight), sf);

                brush.Dispose();
                font.Dispose();
                //创建文件流保存
                ms = new MemoryStream();
                imgb.Save(ms,System.Drawing.Imaging.ImageFormat.Bmp);
                g.Dispose();
                imgb.Dispose();
            }
            return ms;
        }

        public Member UserPro
        {
            get
            {
                if (profile == null) {
                    // A profile is loaded only when a user exists and its id matches userid.
                    // Otherwise an empty UserProfile is stored, so this property does not return
                    // null.
                    User user = Users.GetUser(userid);
                    if (user != null && userid == user.UserId) {
                        profile = ProfileAccess.GetMember(user.UserId);
                    } else {
                        profile = new UserProfile();
                    }
                }
                return profile;
            }
        }
    }
}

/*
 * Classified is a content type ("cls") for classified listings that the collector can also fill
 * through ICollectContent. Besides its own contact, region and validity fields, it derives images
 * from Body on demand. ImageArray and ImageUrl share one lazily filled array, and ImageUrl keeps
 * the first match. SetOriginalValue rewrites an incoming region value into a dictionary item id.
 */
using System;
using Meta.Data;
using Meta.Contents;
using System.Web;

namespace Meta.Plugin
{
    	/// <summary>
    	/// Classified 的摘要说明
    	/// </summary>
    	public class Classified:Content,ICollectContent
    	{
            private string body = "";
            public string Body
            {
                get { return body; }
                set { body = value; }
            }

            private int region;
            /// <summary>
            /// 信息所在地
            /// </summary>
            public int Region
            {
                get { return region; }
                set { region = value; }
            }

            /// <summary>
            /// Defaults to one month after the object is created, and Valid turns false once that
            /// moment has passed.
            /// </summary>
            private DateTime validityDate = DateTime.Now.AddMonths(1);
            /// <summary>
            /// 有效期
            /// </summary>
            public DateTime ValidityDate
            {
                get { return validityDate; }
                set { validityDate = value; }
            }

            private string name;
            /// <summary>
            /// 联系人
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            private string contact;
            /// <summary>
            /// 联系地址
            /// </summary>
            public string Contact
            {
                get { return contact; }
                set { contact = value; }
            }

            private string tel;
            /// <summary>
            /// 电话
            /// </summary>
            public string Tel
            {
                get { return tel; }
                set { tel = value; }
            }

            /// <summary>
            /// 是否允许扩展
            /// </summary>
            public override bool AllowExtend
            {
                get { return true; }
            }

            /// <summary>
            /// 内容类型
            /// </summary>
            public override string ContentType
            {
                get { return "cls"; }
            }

            private string imageUrl=null;
            /// <summary>
            /// Computed on first read and then cached. The result is the first image found in Body,
            /// URL-encoded when it is relative, or "" when Body has no image. Later changes to Body
            /// do not recompute it.
            /// </summary>
            public string ImageUrl
            {
                get 
                {
                    if (imageUrl == null)
                    {
                        // Filling imageUrls here means ImageArray reuses this scan instead of
                        // matching Body again.
                        imageUrls = StringHelper.MatchImg(Body);
                        if (imageUrls.Length < 1)
                            imageUrl = "";
                        else
                        {
                            imageUrl = imageUrls[0];
                            if (!StringHelper.IsAbsoluteUrl(imageUrl))
                                imageUrl = HttpUtility.UrlEncode(imageUrl);
                        }                        
                    }
                    return imageUrl; 
                }
            }

            private string[] imageUrls;
            public string[] ImageArray
            {
                get 
                { 
                    if(imageUrls == null)
                        imageUrls = StringHelper.MatchImg(Body);
                    return imageUrls;
                }
            }
            /// <summary>
            /// 验证有效性
            /// </summary>
            public bool Valid
            {
                get
                {
                    return DateTime.Now < ValidityDate;
                }
            }

            /// <summary>
            /// Only the field region, matched without regard to case, is changed. Its value is
            /// looked up with Dictionarys.GetDDItem and replaced by the first item's id, or by "-1"
            /// when nothing matches. Every other field keeps its value, and the method returns
            /// false in every case.
            /// </summary>
            public bool SetOriginalValue(string filed, ref string value)
            {
                filed = filed.ToLower();
                string[] keys = { "region" };
                if (StringHelper.InArray(filed, keys, true))
                {
                    EnumItem[] e = Dictionarys.GetDDItem(value);
                    if (e.Length > 0)
                        value = e[0].Id.ToString();
                    else
                        value = "-1";
                }
                    

                return false;
            }
            /// <summary>
            /// Accepts every item; no field is checked.
            /// </summary>
            public bool Validate()
            {
                return true;
            }
            
    	}
}

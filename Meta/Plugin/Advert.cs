/*
 * Advert is the data entity behind the ad queries: plain properties for name, group, size,
 * content, link and enabled state, tagged with Property attributes, plus a computed Body used for
 * output and a permission check. Its EntityCode "ad" is the value Ads passes to Query, and
 * OperateId 2 is the operation Valiadate checks.
 */
using Meta.Data;
using Meta.Controls;

namespace Meta.Plugin
{
    	/// <summary>
    	/// Advert 的摘要说明
    	/// </summary>
    	public class Advert:BaseObject
    	{

            #region properties

            private int id;
            /// <summary>
            /// 广告编号
            /// </summary>
            [Property(true, true, "ID")]
            public int Id
            {
                get { return id; }
                set { id = value; }
            }

            private string name;
            /// <summary>
            /// 广告名称
            /// </summary>
            [Property("$Name", true, "", 120)]
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            /// <summary>
            /// 广告说明
            /// </summary>
            private string description;
            [Property("$Description", true, "", 0)]
            public string Description
            {
                get { return description; }
                set { description = value; }
            }
            /// <summary>
            /// 广告群编号
            /// </summary>
            private int groupId;
            /// <summary>
            /// GroupId is the value Ads filters on through the groupId query parameter.
            /// </summary>
            [Property("$Position", true, "adgroup", 80)]
            public int GroupId
            {
                get { return groupId; }
                set { groupId = value; }
            }

            /// <summary>
            /// Height and Width are kept as strings and are not parsed or checked here.
            /// </summary>
            private string height;
            /// <summary>
            /// 高
            /// </summary>
            [Property(false, false,true)]
            public string Height
            {
                get { return height; }
                set { height = value; }
            }

            private string width;
            /// <summary>
            /// 宽
            /// </summary>
            [Property(false, false, true)]
            public string Width
            {
                get { return width; }
                set { width = value; }
            }
            private string content;
            /// <summary>
            /// 内容
            /// </summary>
            [Property(false, false,true)]
            public string Content
            {
                get { return content; }
                set { content = value; }
            }

            private string navigateUrl;
            /// <summary>
            /// 图片链接
            /// </summary>
            public string NavigateUrl
            {
                get { return navigateUrl; }
                set { navigateUrl = value; }
            }
            /// <summary>
            /// Ads only returns adverts with Enable set, because both of its queries filter on
            /// enable=1.
            /// </summary>
            private bool enable;
            /// <summary>
            /// 启用
            /// </summary>
            [Property("$Start", true, "", 50)]
            public bool Enable
            {
                get { return enable; }
                set { enable = value; }
            }

            /// <summary>
            /// Body has only a getter. With no NavigateUrl it is the raw content. Otherwise the
            /// content is wrapped in a link that opens a new window, so NavigateUrl "/p" and
            /// content "X" give &lt;a href='/p' target='_blank'&gt;X&lt;/a&gt;.
            /// </summary>
            [Property(false, false, true)]
            public string Body
            {
                get
                {
                    if (string.IsNullOrEmpty(NavigateUrl))
                        return content;
                    return "<a href='" + NavigateUrl + "' target='_blank'>" + content + "</a>";
                }
            }
            #endregion

            /// <summary>
            /// 验证删除项
            /// </summary>
            /// <returns></returns>
            public override bool Valiadate()
            {
                // Allowed only when the current permissions grant OperateId (2) under
                // PluginHelper.PermissionID.
                return Meta.Passport.Permissions.Validate(PluginHelper.PermissionID,OperateId);
            }

            public Advert() { }


            /// <summary>
            /// new hides the base class's statics, so code that reads them through BaseObject sees
            /// the base values, not these. Callers must name Advert to get 2 and "ad".
            /// </summary>
            public new static int OperateId = 2;
            public new static string EntityCode = "ad";
    	}
}

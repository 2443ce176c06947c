/*
 * Base record for user-to-user posts: who posted, whose space it belongs to, the body, a timestamp
 * and the IP. The poster's User and the member profiles of poster and owner are each looked up
 * lazily and cached on the instance, feeding UserName and the two avatar paths. iBody renders the
 * body with "[em:name]" tokens turned into smiley images.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Meta;
using Meta.Passport;
using Meta.Data;
using Meta.Web.UI;
using Meta.Contents;


namespace Meta.Member
{
    /// <summary>
    /// 基本交互类
    /// </summary>
    public abstract class Interaction : BaseObject
    {
        /// <summary>
        /// Defaults to the moment the object is created, so a new record carries a date even if
        /// none is set.
        /// </summary>
        private DateTime createdate = DateTime.Now;

        private int id;
        private int ownerid;
        private int userid;
        private string userName;
        private string body;
        private string ipaddress;


        /// <summary>
        ///  记录ID
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// 所属用户ID
        /// </summary>
        public int OwnerId
        {
            get
            {
                return ownerid;
            }
            set
            {
                ownerid = value;
            }
        }

        /// <summary>
        /// 发布者用户ID
        /// </summary>
        public int UserId
        {
            get
            {
                return userid;
            }
            set
            {
                userid = value;
            }
        }

        /// <summary>
        /// 发布者昵称
        /// </summary>
        public string UserName
        {
            // Falls back to the poster's account name when no name was stored. This goes through
            // PostUser and so triggers a user lookup.
            get
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    return userName;
                }
                else
                {
                    return PostUser.UserName;
                }
            }
            set
            {
                userName = value;
            }
        }

        /// <summary>
        /// 正文
        /// </summary>
        public string Body
        {
            get
            {
                return body;
            }
            set
            {
                body = value;
            }
        }


        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                return createdate;
            }
            set
            {
                createdate = value;
            }
        }

        /// <summary>
        /// 发布者IP
        /// </summary>
        public string IPAddress
        {
            get
            {
                return ipaddress;
            }
            set
            {
                ipaddress = value;
            }
        }

        /// <summary>
        /// Holds the result of the first lookup, so later changes to UserId do not change PostUser.
        /// When the lookup returns null, the field stays null and the next read looks up again.
        /// </summary>
        Meta.Passport.User u;
        /// <summary>
        /// 发表者的用户对象
        /// </summary>
        public Meta.Passport.User PostUser
        {
            get
            {
                if (u == null)
                {
                    u = Meta.Passport.Users.GetUser(this.userid);
                }
                return u;
            }
        }

        Member profile;
        /// <summary>
        /// A profile is loaded only when a user was found whose id equals UserId. Otherwise an
        /// empty UserProfile stands in, so AvatarPath can still be read. The result is cached after
        /// the first read.
        /// </summary>
        private Member UserPro
        {
            get
            {
                if (profile == null)
                {
                    User user = Meta.Passport.Users.GetUser(this.userid);
                    if (user != null && this.userid == user.UserId)
                    {
                        profile = ProfileAccess.GetMember(user.UserId);
                    }
                    else
                    {
                        profile = new UserProfile();
                    }
                }
                return profile;
            }
        }

        Member owner;
        /// <summary>
        /// Same as UserPro, but for the owner id, so the owner's avatar comes from the owner's
        /// profile.
        /// </summary>
        private Member OwnerPro
        {
            get
            {
                if (owner == null)
                {
                    User user = Meta.Passport.Users.GetUser(this.ownerid);
                    if (user != null && this.ownerid == user.UserId)
                    {
                        owner = ProfileAccess.GetMember(user.UserId);
                    }
                    else
                    {
                        owner = new UserProfile();
                    }
                }
                return owner;
            }
        }

        public string UserAvatar
        {
            get
            {
                return UserPro.AvatarPath;
            }
        }

        public string OwnerAvatar
        {
            get
            {
                return OwnerPro.AvatarPath;
            }
        }


        /// <summary>
        /// Turns one "[em:name]" match into an img tag. The path is the resolved SmiliesPath, then
        /// the attribute-encoded name, then ".gif". An empty name gives an empty string.
        /// </summary>
        private string EmReplace(Match match)
        {
            string em = match.Groups["em"].Value;
            if (!string.IsNullOrEmpty(em))
            {
                return "<img src=\"" + Urls.ResolveUrl(SiteConfig.GetConfig().SmiliesPath) + HttpUtility.HtmlAttributeEncode(em) + ".gif\"/>";
            }
            return "";
        }

        public string iBody
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Body))
                {
                    // The non-greedy group stops at the first "]", so "[em:a][em:b]" yields two
                    // matches, "a" and "b". IgnoreCase also accepts "[EM:a]".
                    string pattern = "\\[em:(?<em>[^\\]]+?)\\]";
                    // For example, "hi [em:smile]" becomes "hi " followed by an img tag whose
                    // source ends in "smile.gif". Text outside the tokens is returned as stored.
                    return Regex.Replace(this.Body, pattern, new MatchEvaluator(EmReplace), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                }
                return "";
            }

        }

    }
}

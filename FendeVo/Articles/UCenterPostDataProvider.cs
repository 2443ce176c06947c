/*
 * Bridges the IPost contract to the article store. AddPost turns an incoming Post into a new
 * Article and saves it. GetChannels lists the channels of the content type configured under
 * "Article" as id/text items. GetPosts pages a user's articles in one channel and maps each
 * article back to a Post. The members share no state, and each call works on its own.
 */
namespace FendeVo.Articles {
    using System;
    using System.Collections.Generic;

    using Meta.Portal.Channels;
    using Meta.Web.Common;
    using Meta.UC;
    using FendeVo.Configuration;
using Meta.Web;
using Meta;

    /// <summary>
    /// UCenter 发帖数据支持
    /// </summary>
    public class UCenterPostDataProvider : IPost
    {
        #region IPost 成员

        public void AddPost(Post p)
        {
            Article article = new Article();
            // p.User is dereferenced here and again below, so a Post without a User cannot be
            // added.
            article.Author = p.User.UserName;
            article.Description = "";
            // A new GUID is made on every call, so adding the same Post twice gives two articles
            // with different ContentIds.
            article.ContentId = Guid.NewGuid();
            article.Body = p.Body;
            article.ChannelId =  p.ChannelId;
            article.Dateline = p.PostDate;
            article.Source = "meta ucenter";
            article.Subject = p.Subject;
            article.Tags = p.Tags;
            article.UserId = p.UserID;
            // The IP comes from the current request context, not from the Post, so this needs an
            // active MContext.
            article.UserIP = MContext.Current.IPAddress;
            article.UserName = p.User.UserName;
            ArticleAccess.Create(article);
        }

        public List<Meta.Web.Common.EnumItem> GetChannels
        {
            get {
                // The "Article" item's ID is used as the content type whose channels are listed.
                int type =ContentConfiguration.Current.Items["Article"].ID;
                List<Channel> channels =ChannelManager.GetChannels(type, true);
                List<EnumItem> items = new List<EnumItem>();
                foreach (Channel c in channels)
                {
                    EnumItem item = new EnumItem();
                    item.Id = c.ChannelId;
                    item.Text = c.ChannelName;
                    items.Add(item);
                }
                return items;
            }
        }

        public ObjectSet GetPosts(int userID, int channelID, int pageIndex, int pageSize)
        {
            ObjectSet o = ArticleAccess.GetArticles(userID, channelID, pageIndex, pageSize);
            ObjectSet list = new ObjectSet();
            // TotalCount is copied from the source set, so callers can page over every matching
            // article, not just this page's items.
            list.TotalCount = o.TotalCount;
            // Only the fields set below are carried back; Post.User is left unset, and author,
            // description, source and ContentId are dropped.
            foreach (Article article in o.List)
            {
                Post p = new Post();
                p.UserID = article.UserId;
                p.Subject = article.Subject;
                p.Body = article.Body;
                p.ChannelId = article.ChannelId;
                p.PageUrl = article.PageUrl;
                p.PostDate = article.Dateline;
                p.Tags = article.Tags;
                p.TotalReply = article.TotalReply;
                p.TotalView = article.TotalView;
                list.List.Add(p);
            }
            return list;
        }

        #endregion
    }

}

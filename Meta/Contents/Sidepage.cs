/*
 * Describes a stand-alone page: its template, output file and parameters, plus an optional link to
 * a content item of some plugin type. ChannelId maps the page to the OnlyIndex channel whose
 * PageId matches, or else to a synthetic id. GetContent returns the page's content. For a negative
 * ContentType it builds an unsaved Prototype each time. Otherwise it loads the item by plugin code
 * and ContentId, and on a miss it creates and inserts one from the page's own fields. GetParamList
 * expands the parameter setting into a list of values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Meta.Data;

namespace Meta.Contents
{
    /// <summary>
    /// 侧边页数据
    /// </summary>
    public class Sidepage:BaseObject
    {
        int pageId;
        string name;
        string template;
        string filename;
        string description;
        int contentType;
        Guid contentId; 

        PageParamType paramtype;
        string param;

        public int PageId
        {
            get { return pageId; }
            set { pageId=value; }
        }
        /// <summary>
        /// 频道名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// 频道页模板
        /// </summary>
        public string Template
        {
            get { return template; }
            set { template = value; }
        }
        /// <summary>
        /// 侧边页文件名
        /// </summary>
        public string FileName
        {
            get { return filename; }
            set {
                filename = value;
                // Ensures a leading slash, so "a.html" is stored as "/a.html".
                if (!filename.StartsWith("/"))
                {
                    filename = "/" + filename;
                }
            }
        }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        public int ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }
        public Guid ContentId
        {
            get {
                // Assigns a new Guid the first time the id is read while empty, so the getter
                // never returns Guid.Empty and HasContent is always true.
                if (contentId == Guid.Empty)
                {
                    contentId = Guid.NewGuid();
                }
                return contentId; 
            }
            set { contentId = value;  }
        }
        public string KeyWords
        {
            // Returns the page name; GetContent copies it into the new content's Tags.
            get { return name; }
        }
        /// <summary>
        /// 参数设置
        /// </summary>
        public PageParamType ParamType
        {
            get { return paramtype; }
            set { paramtype = value; }
        }
        /// <summary>
        /// 参数内容
        /// </summary>
        public String Param
        {
            get { return param; }
            set { param = value; }
        }

        public string ContentTypeCode
        {
            get {
                // An unknown content type gives "".
                PluginItem pi = ContentConfig.GetConfig().Get(ContentType);
                if (pi != null)
                {
                    return pi.Code;
                }
                return "";
            }
        }
        /// <summary>
        /// 获取由频道参数组成的频道实例,若没有对应的频道 则使用编号生成一个频道
        /// </summary>
        public int ChannelId
        {
            get {

                List<Channel> channels = Channels.GetChannels();
                foreach (Channel ch in channels)
                {
                    // The first OnlyIndex channel whose PageId equals this page's id decides the
                    // result.
                    if (ch.OnlyIndex && ch.PageId == pageId)
                    {
                        return ch.ChannelId;
                    }
                }
                // With no matching channel, page 7 maps to 7 + Channels.SidepageChannelFactor.
                return pageId + Channels.SidepageChannelFactor;
            }
        }

        /// <summary>
        /// 参数列表
        /// </summary>
        /// <returns></returns>
        public string[] GetParamList()
        {
            try
            {
                if (ParamType == PageParamType.None)
                {
                    return null;
                }
                else if (ParamType == PageParamType.ValueList)
                {
                    // "a,b,c" gives three values.
                    return Param.Split(',');
                }
                else if (ParamType == PageParamType.EnumList)
                {
                    // For EnumList, Param names a dictionary, and the result holds the ids of its
                    // items.
                    List<EnumItem> list = Dictionarys.GetDDEnums(Param);
                    List<string> ids = new List<string>();
                    foreach (EnumItem item in list)
                    {
                        ids.Add(item.Id.ToString());
                    }
                    return ids.ToArray();
                }
                return null;
            }
            catch
            {
                // Any failure while expanding gives null, the same result as PageParamType.None.
                return null;
            }
        }

        /// <summary>
        /// 是否有关联内容
        /// </summary>
        public bool HasContent
        {
            get { return ContentId != Guid.Empty; }
        }

        /// <summary>
        /// Holds the result of the last GetContent call; GetContent fetches again every time rather
        /// than reusing it.
        /// </summary>
        Content content;
        /// <summary>
        /// 获取页面对应的内容实例,如果没有设置对应的内容则返回null
        /// </summary>
        /// <returns></returns>
        public Content GetContent()
        {
            // A negative page id means there is no content.
            if (pageId < 0)
            { 
                return null;
            }

            // 小于0时，将侧边页看作一个内容
            if (ContentType < 0)
            {
                // Built fresh on each call and never saved.
                Prototype prop = new Prototype();
                prop.Subject = Name;
                prop.State = ApproveState.Approved;
                prop.ChannelId = ChannelId;
                prop.Channel = Channels.CreateChannelOfSidepage(this);
                prop.PageUrl = FileName;

                return prop;
            }


            PluginItem pi = ContentConfig.GetConfig().Get(ContentType);
            // An unknown plugin type gives null.
            if (pi == null)
            {
                return null;
            }

            // Looks up the content by plugin code and the page's ContentId; because ContentId is
            // stable, a record inserted below is found on later calls.
            content = Accessor.GetContent(pi.Code, ContentId);
            if (content == null)
            {
                content = pi.CreateInstance() as Content;
                content.ContentId = ContentId;
                content.Subject = Name;
                content.State = ApproveState.Approved;
                content.ChannelId = ChannelId;
                content.Channel = Channels.CreateChannelOfSidepage(this);
                content.PageUrl = FileName;
                content.Description = Description;
                content.Tags= KeyWords;

                
                // Saves the new item so that the next call loads it instead of creating it again.
                Accessor.Access(content,ActionType.Insert);
                
                
            }
            return content;
        }
    }

}

/*
 * CollectItem is the stored form of a collection job. It carries the list page address, the list
 * and content patterns, a content filter, and the source and type settings, and it converts to and
 * from the Collect object that describes a job. Settings flattens the item's custom properties
 * into one NameValueCollection, expanding the free-text moreset property into extra key/value
 * pairs. Deletion rights come from the plugin permission with operation 4.
 */
using System;
using Meta.Data;
using System.Collections.Specialized;

namespace Meta.Plugin
{
    	/// <summary>
    	/// CollectItem 的摘要说明
    	/// </summary>
    	public class CollectItem:BaseObject
        {
            private int id;
            /// <summary>
            /// 编号
            /// </summary>
            public int Id
            {
                get { return id; }
                set { id = value; }
            }
            private string name;
            /// <summary>
            /// 名称
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            /// <summary>
            /// Kept as the raw string; nothing here splits it into ids.
            /// </summary>
            private string channelids;
            /// <summary>
            /// 栏目编号
            /// </summary>
            public string ChannelIds
            {
                get { return channelids; }
                set { channelids = value; }
            } 
            private string listing;
            /// <summary>
            /// 列表地址
            /// </summary>
            public string Listing
            {
                get { return listing; }
                set { listing = value; }
            }
            private string pattern;
            /// <summary>
            /// 列表地址正则模式
            /// </summary>
            public string Pattern
            {
                get { return pattern; }
                set { pattern = value; }
            }
            private string contentpatterns;
            /// <summary>
            /// 正文页正则表达式
            /// </summary>
            public string ContentPatterns
            {
                get { return contentpatterns; }
                set { contentpatterns = value; }
            }
            
            private string clear;
            /// <summary>
            /// 正文过滤
            /// </summary>
            public string Clear
            {
                get { return clear; }
                set { clear = value; }
            }
            private string source;
            /// <summary>
            /// 源
            /// </summary>
            public string Source
            {
                get { return source; }
                set { source = value; }
            }
            private int replace;
            /// <summary>
            /// 替换因子类型
            /// </summary>
            public int ReplaceType
            {
                get { return replace; }
                set { replace = value; }
            }
            private int contentType;
            /// <summary>
            /// 内容正则类型
            /// </summary>
            public int ContentType
            {
                get { return contentType; }
                set { contentType = value; }
            }
            private string comment;
            /// <summary>
            /// 说明
            /// </summary>
            public string Comment
            {
                get { return comment; }
                set { comment = value; }
            }

            /// <summary>
            /// Built on first read and then cached, so custom properties changed afterwards are not
            /// reflected by this instance.
            /// </summary>
            private NameValueCollection settings;
            public NameValueCollection Settings
            {
                get
                {
                    if (settings == null)
                    {
                        settings = new NameValueCollection();
                        // Ordinary properties are copied with the indexer, which overwrites any
                        // value already present. A moreset line is added only when its key, as
                        // split, is not yet set.
                        foreach (string key in customProperties.Keys)
                        {
                            if (key.ToLower() != "moreset")
                                settings[key] = customProperties[key];
                            else
                            {
                                // moreset holds one key=value pair per line. Lines are split on
                                // '\r' and the leftover '\n' is stripped, so "a=1\r\nb=2" yields
                                // a=1 and b=2. Empty lines and lines without '=' are skipped.
                                string[] entities = customProperties["moreset"].Split('\r');
                                foreach (string e in entities)
                                {
                                    if (!string.IsNullOrEmpty(e))
                                    {
                                        string[] kv = e.Split('=');
                                        if (kv.Length > 1 && settings[kv[0]] == null)
                                        {
                                            settings.Add(kv[0].Replace("\n", ""), e.Replace(kv[0] + "=", "").Replace("\n", ""));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return settings;
                }
            }

            /// <summary>
            /// 初始化
            /// </summary>
            public CollectItem()
            {
            }
            /// <summary>
            /// Copies the job definition from a Collect. Id and ChannelIds have no counterpart
            /// there and keep their defaults.
            /// </summary>
            public CollectItem(Collect coll)
            {
                name = coll.Name;
                listing = coll.Listing;
                pattern = coll.Pattern;
                contentpatterns = coll.ContentPatterns;
                fields = coll.Fields;
                clear = coll.Clear;
                source = coll.Source;
                replace = coll.ReplaceType;
                contentType = coll.ContentType;
                comment = coll.Comment;
            }
            /// <summary>
            /// 创建采集配置
            /// </summary>
            /// <returns></returns>
            public Collect CreateCollect()
            {
                // Mirrors the Collect constructor by copying the same ten values back, so Id and
                // ChannelIds stay only on the item.
                Collect coll = new Collect();
                coll.Name = name;
                coll.Listing = listing;
                coll.Pattern = pattern;
                coll.ContentPatterns = contentpatterns;
                coll.Fields = fields;
                coll.Clear = clear;
                coll.Source = source;
                coll.ReplaceType = replace;
                coll.ContentType = contentType;
                coll.Comment = comment;
                return coll;
            }
            /// <summary>
            /// 验证删除项
            /// </summary>
            /// <returns></returns>
            public override bool Valiadate()
            {
                // Allowed only when the current permissions grant operation 4 under
                // PluginHelper.PermissionID.
                return Meta.Passport.Permissions.Validate(PluginHelper.PermissionID, OperateId);
            }


            /// <summary>
            /// The operation number Valiadate checks. EntityCode "das" hides the base class's value
            /// and names this entity to the data layer.
            /// </summary>
            public static int OperateId = 4;
            public new static string EntityCode = "das";
    }
}

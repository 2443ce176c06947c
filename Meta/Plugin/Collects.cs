using Meta;
using Meta.Data;
using System;
using System.Collections.Specialized;
using System.Web;
using Meta.Contents;

namespace Meta.Plugin
{
    /// <summary>
    /// Implemented by content that receives harvested field values.
    /// </summary>
    public interface ICollectContent
    {
        /// <summary>
        /// 设置字段值
        /// </summary>
        /// <param name="filed"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        bool SetOriginalValue(string filed, ref string value);

        /// <summary>
        /// 保存前验证
        /// </summary>
        /// <returns></returns>
        bool Validate();
    }

    /// <summary>
    /// A harvesting job that imports content and raises Collected when done.
    /// </summary>
    public interface ICollecter
    {
        /// <summary>
        /// 采集方案名称
        /// </summary>
        string CollectName { get; }

        /// <summary>
        /// 开始采集
        /// </summary>
        void Import();

        /// <summary>
        /// 测试采集
        /// </summary>
        /// <returns></returns>
        string Test();

        /// <summary>
        /// 当前采集的网址
        /// </summary>
        string CurrentSrc { get; }

        /// <summary>
        /// 采集完成后引发的事件
        /// </summary>
        event EventHandler Collected;
    }

    public interface ICollectPlugin
    {
        /// <summary>
        /// Value is by reference so the plugin can rewrite the harvested field.
        /// </summary>
        void SetField(ref string value, string field, string url, object owner, ExtendRow exrow);
    }

    /// <summary>
    /// 提供数据采集服务的基本接口
    /// </summary>
    /// 	
    public interface IDataSource
    {
        NameValueCollection Settings { get; set;}
        string Listing { get;set;}
        string Pattern { get;set;}

        /// <summary>
        /// Reads the next item into data; false means there is nothing more to read.
        /// </summary>
        bool Read(ref string data);

        /// <summary>
        /// 采集数据源的字符集
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        string Charset { get;set;}
        string ReadData(object param);

        /// <summary>
        /// 当前采集的网址
        /// </summary>
        string Current { get; }

        string Test();
    }
}

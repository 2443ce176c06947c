/*
 * Holds the entity definitions read from the entity.config file and finds one by its code.
 * GetConfig asks ConfigManager for that file by name, and GetConfigfile returns the same name for
 * the IConfig contract. FindNode then scans Items and ignores case when it compares codes.
 */
using System;
using System.Web;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Meta.Data
{
    /// <summary>
    /// 数据结构配置类
    /// 此配置文件为核心配置文件，用于描述数据结构，逻辑接口和表单接口
    /// 它描述了一个数据对象
    /// <object code="" adminpage="" listpage="" editpage="" classname="" actionname="" tips="非必要" table="对应数据库表，不存在则不对应">
    ///		<columns>
    ///			<column
    ///				variablename="字段名" 
    ///				attributes="属性" 
    ///				field="对应实体成员类" 
    ///				title="成员类显示名称" 
    ///				nametype="查询" 
    ///				default="默认值" 
    ///				fieldexpress="字段规则表达式非必有，用来做和表达式两两比较校验但上面的regularexpress是用于方式非法写入数据库中" 
    ///				regularexpress="按照regextype的类型校验的正则表达式" 
    ///				xyexpress="日期是否大于(大于 >、小于 <、等于 =、大于等于 >=、小于等于 <=);数字验证（大于 >、小于 <、等于 =、大于等于 >=、小于等于 <=）forUpdating" 
    ///				regextype="正则表达式校验类型(有效值:string,date,number) 方式非法写入数据库中"
    ///				showtype="HTML显示类型" 
    ///				isminus="是否允许填写负数1是（允许）" 
    ///				isfloat="是否允许填写浮点数1是（允许）" 
    ///				datatype="数据库类型"  
    ///				length="数据长度"  
    ///				filter="此字段的关键词过滤"
    ///				datatable="下拉菜单数据源表"
    ///				valuefield="下拉菜单绑定数据源的值"  
    ///				textfield="下拉菜单绑定数据源的显示"  
    ///				dataobject="下拉菜单绑定数据的对象名"  
    ///				showfields="下拉菜单选项时界面显示字段(逗号隔开" 
    ///				showrecord="下拉菜单菜单显示行数(小于0不显示，大于=0显示)标准下拉菜单" 
    ///				watermarking="水印"
    ///				tips=""
    ///				/>
    ///		</columns>
    ///	</class>
    /// </summary>
    [Serializable]
    [XmlRoot("Entitys")]
    public class EntityConfig:IConfig
    {
        /// <summary>
        /// Backing list for Items, which maps to the Items XML array element. It stays null until
        /// something assigns it.
        /// </summary>
        List<Entity> items;

        [XmlArray("Items")]
        public List<Entity> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// 得到一个配置
        /// </summary>
        /// <returns></returns>
        public static EntityConfig GetConfig() {
            // The as-cast gives null when ConfigManager returns something other than an
            // EntityConfig, so callers must check the result for null.
            return ConfigManager.GetConfig("entity.config", typeof(EntityConfig)) as EntityConfig;
        }

        /// <summary>
        /// 找一个节点
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public Entity FindNode(string code)
        {
            // The search code is lowered once here, and each entry's Code is lowered inside the
            // loop, so the match ignores case. A null code throws before the search starts.
            return FindNode(code.ToLower(), Items);
        }
        /// <summary>
        /// Linear scan that returns the first match, so when two entries share a code the earlier
        /// one wins. It returns null when nothing matches, and an entry whose Code is null makes
        /// the scan throw.
        /// </summary>
        private Entity FindNode(string code, List<Entity> list) {
            foreach (Entity e in list) {
                if (e.Code.ToLower() == code) return e;
            }
            return null;
        }

        #region IConfig Members

        public string GetConfigfile()
        {
            // This must stay equal to the name passed in GetConfig so that both paths reach the
            // same file.
            return "entity.config";
        }

        #endregion
    }

}

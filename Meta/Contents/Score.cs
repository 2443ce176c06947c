/*
 * A settings record for one kind of score or points. Every property is written to and read from an
 * XML attribute of the same name by XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace Meta.Contents
{
    /// <summary>
    /// 积分设置项
    /// </summary>
    [Serializable]
    public class Score
    {
        #region 属性
        /// <summary>
        /// 扩展序列名
        /// </summary>
        [XmlAttribute("ExtendName")]
        public string ExtendName { get { return extendName; } set { extendName = value; } }

        /// <summary>
        /// 积分名
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// 积分单位名
        /// </summary>
        [XmlAttribute("Unit")]
        public string Unit { get { return unit; } set { unit = value; } }

        /// <summary>
        /// 转换品比率
        /// </summary>
        [XmlAttribute("Rate")]
        public Decimal Rate { get { return rate; } set { rate = value; } }

        /// <summary>
        /// 初始积分
        /// </summary>
        [XmlAttribute("Initial")]
        public int Initial { get { return initial; } set { initial = value; } }

        /// <summary>
        /// 交换标识
        /// </summary>
        [XmlAttribute("Exchange")]
        public string Exchange { get { return exchange; } set { exchange = value; } }

        #endregion

        #region priavte
        private string extendName;

        /// <summary>
        /// Name starts as "" rather than null.
        /// </summary>
        private string name = "";

        private string unit;

        /// <summary>
        /// XmlSerializer sets only the attributes that are present, so an entry without a Rate
        /// attribute keeps the rate of 1.
        /// </summary>
        private decimal rate = 1;

        private int initial;

        private string exchange;
        #endregion
    }


}

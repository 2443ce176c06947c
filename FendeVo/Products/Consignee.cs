/*
 * Holds a member's recipient contact details: an id, the owning user id, a name, a district code,
 * a street address, a postcode, and landline and mobile numbers. Every property is a plain get/set
 * over its private field with no checks, so empty or null values are stored exactly as given.
 * Numbers default to 0 and strings to null until they are set.
 */
using Meta.Web;
using Meta;

namespace FendeVo.Products
{
    /// <summary>
    /// 收件人信息对象
    /// </summary>
    public class Consignee
    {
        /// <summary>
        /// 标识
        /// </summary>
        private int consigneeid;

        /// <summary>
        /// 会员Id
        /// </summary>
        private int userid;

        /// <summary>
        /// 姓名
        /// </summary>
        private string name;

        /// <summary>
        /// 地区
        /// </summary>
        private int district;

        /// <summary>
        /// 地址
        /// </summary>
        private string address;

        /// <summary>
        /// 邮编
        /// </summary>
        private string postcode;

        /// <summary>
        /// 电话
        /// </summary>
        private string tel;

        /// <summary>
        /// 手机
        /// </summary>
        private string mob;

        #region 公共属性
        /// <summary>
        /// 标识
        /// </summary>
        public int ConsigneeId
        {
            get { return consigneeid; }
            set { consigneeid = value; }
        }

        /// <summary>
        /// 会员Id
        /// </summary>
        public int UserId
        {
            get { return userid; }
            // UserId links the recipient to a member and is not validated here.
            set { userid = value; }
        }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 地区
        /// </summary>
        public int District
        {
            // District is kept as an int; nothing here maps it to a name.
            get { return district; }
            set { district = value; }
        }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        /// <summary>
        /// 邮编
        /// </summary>
        public string Postcode
        {
            get { return postcode; }
            set { postcode = value; }
        }

        /// <summary>
        /// 电话
        /// </summary>
        public string Tel
        {
            get { return tel; }
            set { tel = value; }
        }

        /// <summary>
        /// 手机
        /// </summary>
        public string Mob
        {
            get { return mob; }
            set { mob = value; }
        }
        #endregion
    }
}

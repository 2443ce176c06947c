/*
 * Supplies brand lists to a linked drop-down: a default list for the channel in the "channelID"
 * query value, the children of a chosen brand, and the brands sharing a chosen brand's SortId. The
 * default list always starts with a placeholder whose BrandId is -1 and whose name is NoneText,
 * and the other lists get it only when they are not empty. Passing that -1 back into GetList
 * returns the default list again, so the placeholder works as "no selection".
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Meta.Web;
using Meta;
using Meta.Web.Controls;
using Meta.Controls;
using FendeVo.Products;
namespace  FendeVo.Controls
{
    public class BrandLinkageDataSource : ILinkageDataSource
    {
        /// <summary>
        /// Placeholder caption, read from the "selectnone" resource when the instance is created;
        /// NoneText can replace it.
        /// </summary>
        string none = MContext.GetString("selectnone");
        public string NoneText
        {
            get
            {
                return none;
            }
            set
            {
                none = value;
            }
        }
        /// <summary>
        /// Any unparsable value, such as null or "abc", becomes -1, the same ID the placeholder
        /// carries.
        /// </summary>
        private int IntParse(string value)
        {
            try
            {
                return int.Parse(value);
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// A new list holding the same Brand objects, so inserting the placeholder leaves the list
        /// returned by Brands unchanged.
        /// </summary>
        private List<Brand> Copy(List<Brand> list)
        {
            List<Brand> retList = new List<Brand>();
            foreach (Brand c in list)
            {
                retList.Add(c);
            }
            return retList;
        }
        public object GetChildList(string val)
        {
            int id = IntParse(val);
            if (val == "-1")
                return new List<Brand>();
            List<Brand> ret = Copy(Brands.GetBrands(id));
            if (ret.Count > 0)
            {
                Brand def = new Brand();
                def.BrandId = -1;
                def.Name = NoneText;
                ret.Insert(0, def);
            }
            return ret;
        }
        
        public object GetDefaultData()
        {
            int cid = MContext.Current.GetIntFromQueryString("channelID");
            List<Brand> ret = Copy(Brands.GetBrandsForSortF(cid));
            Brand def = new Brand();
            def.BrandId = -1;
            def.Name = NoneText;
            ret.Insert(0, def);
            return ret;
        }
        
        public object GetList(string val)
        {
            int id = IntParse(val);
            if (id == -1)
                return GetDefaultData();
            Brand brand = Brands.GetBrand(id);
            List<Brand> retList = new List<Brand>();
            if (brand == null)
                return new List<Brand>();
            retList = Copy(Brands.GetBrandsForSort(brand.SortId));
            if (retList.Count > 0)
            {
                Brand def = new Brand();
                def.BrandId = -1;
                def.Name = NoneText;
                retList.Insert(0, def);
            }
            return retList;
        }
    }
}

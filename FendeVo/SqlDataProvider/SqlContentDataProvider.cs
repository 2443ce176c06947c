/*
 * Reads and writes shop and content records (articles, brands, orders, products, consignees, score
 * cache rows, downloads, categories) by building SQL WHERE text from method arguments and handing
 * it to a DataProvider bound to one table. List queries join their conditions with " and ", add a
 * sort suffix, then read rows one by one into typed objects with ObjectConverter.FillObject. Paged
 * queries return an ObjectSet whose TotalCount is the matching total across all pages. Single-row
 * lookups return null when FillObject yields nothing. Create, update and delete go through
 * ObjectConverter.ObjectOperate, chosen by ObjectAction, and an integer argument of -1 generally
 * means "do not filter on this".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Data.SqlClient;

using Meta.Data;
using Meta.Data.CBO;
using Meta.Web.Common;
using Meta.Web;
using Meta;
using FendeVo;
using FendeVo.Articles;

using FendeVo.Products;
using FendeVo.CategoryMessage;
using FendeVo.Downloads;
using ObjectSet = Meta.Web.Common.ObjectSet;
using SortOrder = Meta.Web.Common.SortOrder;
using DataProvider = Meta.Data.CBO.DataProvider;

namespace FendeVo.SqlDataProvider
{
    /// <summary>
    /// Keeps no fields, so each method is independent and opens and disposes its own DataProvider
    /// or MetaSqlHelper inside a using block.
    /// </summary>
    public class SqlContentDataProvider : IArticleDataProvider,IProductDataProvider,ICategoryDataProvider,IDownloadDataProvider
    {
        #region ArticleDataProvider Members

        /// <summary>
        /// Example: specialId=3, channelIds empty, recommends {2,5} gives "state=1 and specialId=3
        /// and recommendation in (2,5) and hasimage=1", followed by the sort suffix.
        /// </summary>
        public ObjectSet GetImageArticles(int specialId, int[] channelIds, int[] recommends, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_article"))
            {
                List<string> wheres = new List<string>();

                // Every query here starts with state=1, so the joined WHERE is never empty and
                // only rows with state 1 are returned.
                wheres.Add("state=" + 1);

                if (specialId > -1)
                {
                    wheres.Add("specialId=" + specialId);
                }
                // Both arrays are read through Length without a null check, so callers must pass
                // arrays, even if empty.
                if (channelIds.Length > 0)
                {
                    string channelIdsStr = "";
                    // Entries of -1 are skipped and each remaining id is expanded by
                    // GetChannelChilds, with commas added only between pieces that are present.
                    foreach (int channelId in channelIds)
                    {
                        if (channelId > -1)
                        {
                            if (channelIdsStr.Length > 0)
                                channelIdsStr += ",";
                            channelIdsStr += SqlPortalDataProvider.GetChannelChilds(channelId, true);
                        }
                    }
                    // If every entry was -1, no channel clause is added at all, rather than an
                    // empty "in ()".
                    if (channelIdsStr.Length > 0)
                        wheres.Add("channelid in (" + channelIdsStr + ")");
                }

                if (recommends.Length > 0)
                {
                    // A lone -1 means "any recommendation". A -1 mixed with other values stays in
                    // the list, so {-1,4} gives "recommendation in (-1,4)".
                    if (recommends.Length != 1 || recommends[0] != -1)
                    {
                        string recommendsStr = "";
                        foreach (int recommend in recommends)
                        {
                            if (recommendsStr.Length > 0)
                                recommendsStr += ",";
                            recommendsStr += recommend;
                        }

                        wheres.Add("recommendation in (" + recommendsStr + ")");
                    }
                }

                wheres.Add("hasimage=1");

                // Conditions are combined in the order they were added. The sort suffix is then
                // appended to the same string and passed as one WHERE argument.
                string where = string.Join(" and ", wheres.ToArray());

                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();

                int count;
                // The paged overload also fills count with the number of rows matching across all
                // pages, not just this page.
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;

                while (idr.Read())
                {
                    // FillObject is called with false for each row the loop has already advanced
                    // to, and the result is cast to Article.
                    o.List.Add((Article)ObjectConverter.FillObject(idr, typeof(Article), false));
                }
                // The reader is closed here, before the using block disposes the provider.
                idr.Close();
                return o;
            }
        }

        /// <summary>
        /// Always restricted to the given userID. With channelId -1 this returns every state-1
        /// article of that user.
        /// </summary>
        public ObjectSet GetArticles(int userID, int channelId, int pageIndex, int pageSize, Meta.Web.Common.SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_article"))
            {
                List<string> wheres = new List<string>();

                wheres.Add("state=" + 1);
                wheres.Add("userID=" + userID);

                if (channelId > -1)
                    wheres.Add("channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelId, true) + ")");

                string where = string.Join(" and ", wheres.ToArray());

                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();

                int count;
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;

                while (idr.Read())
                {
                    o.List.Add((Article)ObjectConverter.FillObject(idr, typeof(Article), false));
                }
                idr.Close();
                return o;
            }//end using
        }
        #endregion
        #region IProductDataProvider Members

        /// <summary>
        /// Only Create and Delete are tested explicitly, so every other ObjectAction value performs
        /// an update. Delete passes just BrandId, while Create and Update pass the whole object.
        /// The int returned is whatever ObjectOperate returns.
        /// </summary>
        public int BrandAccess(Brand brand, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(brand, "cms_brands", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                return ObjectConverter.ObjectOperate(brand.BrandId, "cms_brands", Operate.Delete);
            }
            else
            {
                return ObjectConverter.ObjectOperate(brand, "cms_brands", Operate.Update);
            }
        }
        //订单状态的修改
        public void ChanageState(int orderId, OrderState state)
        {
            // Writes the enum's integer value into the state column of the row whose orderid
            // matches.
            using (DataProvider dp = new DataProvider("cms_orders"))
            {
                dp.Update("orderid=" + orderId, "state", (int)state);
            }
        }
        public Brand GetBrand(int brandId)
        {
            using (DataProvider dp = new DataProvider("cms_brands"))
            {
                // The reader is passed to FillObject with true and is not read in a loop here.
                // FillObject's null result becomes a null Brand.
                IDataReader idr = dp.GetDataReader("brandId=" + brandId);
                object obj = ObjectConverter.FillObject(idr, typeof(Brand), true);
                return (obj == null ? null : (Brand)obj);
            }
        }

        public List<Brand> GetBrands(int parentId)
        {
            using (DataProvider dp = new DataProvider("cms_brands"))
            {
                List<Brand> list = new List<Brand>();

                // The ORDER BY is written into the WHERE string itself, giving sortorder ascending
                // and then brandId descending among the brands under this parent.
                string where = "parentid=" + parentId+ " order by sortorder ,brandId desc";
                IDataReader idr = dp.GetDataReader(where);

                while (idr.Read())
                {
                    list.Add((Brand)ObjectConverter.FillObject(idr, typeof(Brand), false));
                }
                idr.Close();
                return list;
            }
        }

        public List<Brand> GetBrandsForSort(int sortId)
        {
            using (DataProvider dp = new DataProvider("cms_brands"))
            {
                List<Brand> list = new List<Brand>();

                // Only top-level brands (parentid=-1) are matched, and their sortid must fall in
                // the list GetChannelChilds returns for sortId.
                string where = "parentid=-1 and sortid in (" + SqlPortalDataProvider.GetChannelChilds(sortId, true) + ") order by sortorder,brandId desc";
                IDataReader idr = dp.GetDataReader(where);
                while (idr.Read())
                {
                    list.Add((Brand)ObjectConverter.FillObject(idr, typeof(Brand), false));
                }
                idr.Close();
                return list;
            }
        }
        //获取top1的品牌列表
        public List<Brand> GetBrandsForSortF(int sortId)
        {
            using (DataProvider dp = new DataProvider("cms_brands"))
            {
                List<Brand> list = new List<Brand>();

                // Same as GetBrandsForSort, except that the sortid list comes from
                // GetChannelParents instead of GetChannelChilds.
                string where = "parentid=-1 and sortid in (" + SqlPortalDataProvider.GetChannelParents(sortId, true) + ") order by sortorder,brandId desc";
                IDataReader idr = dp.GetDataReader(where);
                while (idr.Read())
                {
                    list.Add((Brand)ObjectConverter.FillObject(idr, typeof(Brand), false));
                }
                idr.Close();
                return list;
            }
        }
        //搜索品牌的通用功能
        public ObjectSet GetBrands(string word, int pageIndex, int pageSize)
        {
            using (DataProvider dp = new DataProvider("cms_brands"))
            {
                int count;
                ObjectSet o = new ObjectSet();
                // The escaped word is wrapped in % for a substring match on name. An empty word
                // gives like '%%', which matches every non-null name.
                string Strwhere = " parentid=-1 and name like '%" + SqlHelper.EscapeString(word) + "%'";
                // This overload takes the sort order as a separate argument instead of appending
                // it to the WHERE text.
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, Strwhere, out count, "sortorder,brandId desc");
                o.TotalCount = count;
                while (idr.Read())
                {
                    o.List.Add((Brand)ObjectConverter.FillObject(idr, typeof(Brand), false));
                }
                idr.Close();
                return o;
            }
        }

        public ObjectSet GetBrands(int sortId, int groupId,int recommend, int pageIndex, int pageSize)
        {
            using (DataProvider dp = new DataProvider("cms_brands"))
            {
                int count;
                ObjectSet o = new ObjectSet();
                // The WHERE starts non-empty, so the Length checks below always add " and ".
                string where = " parentid=-1";

                if (groupId > -1)
                {
                    if (where.Length > 0)
                        where += " and ";
                    where += "groupId=" + groupId;
                }
                if (sortId > -1)
                {
                    if (where.Length > 0)
                        where += " and ";
                    where += "sortid in (" + SqlCommonDataProvider.GetEnumChilds(sortId, true) +")";
                }
                // Only values above 0 filter. The pattern '%|3|%' matches a recommends value such
                // as "|1|3|" but not "|13|", because the pipes bound the number.
                if (recommend > 0)
                {
                    where += " and recommends like '%|" + recommend + "|%'";
                }

                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count, "sortorder,brandId desc");
                o.TotalCount = count;

                while (idr.Read())
                {
                    o.List.Add((Brand)ObjectConverter.FillObject(idr, typeof(Brand), false));
                }
                idr.Close();
                return o;
            }//end using
        }

        /// <summary>
        /// Same single-row pattern as GetBrand: returns null when FillObject yields nothing.
        /// </summary>
        public Order GetOrder(int orderId)
        {
            using (DataProvider dp = new DataProvider("cms_orders"))
            {
                IDataReader idr = dp.GetDataReader("orderId=" + orderId);
                object obj = ObjectConverter.FillObject(idr, typeof(Order), true);
                return (obj == null ? null : (Order)obj);
            }
        }

        //获取订单总数
        public int GetOrderToatl(OrderState state)
        {
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                // OrderState.None means "all states", so the count is taken without a WHERE
                // clause. Any other value counts only orders in that state.
                if (state ==OrderState.None)
                {
                    // Utils.ToInt turns the scalar count returned by Execute into an int.
                    return Utils.ToInt(msh.Execute("select count(orderid) from  cms_orders "));
                }
                else
                {
                    
                return Utils.ToInt(msh.Execute("select count(orderid) from  cms_orders  where state="+(int)state));
                }
            }
        }

        public List<Order> GetOrders(string number)
        {
            using (DataProvider dp = new DataProvider("cms_orders"))
            {
                List<Order> list = new List<Order>();

                // Matches the order number exactly, and orderid desc puts the newest orders first.
                string where = " number='" + SqlHelper.EscapeString(number) + "'";
                IDataReader idr = dp.GetDataReader(where, "orderid desc");

                while (idr.Read())
                {
                    list.Add((Order)ObjectConverter.FillObject(idr, typeof(Order), false));
                }
                idr.Close();
                return list;
            }
        }
        //搜索订单的通用功能
        public ObjectSet GetOrders(OrderState state, int userId, DateTime sd, DateTime ed, int pageIndex, int pageSize)
        {
            using (DataProvider dp = new DataProvider("cms_orders"))
            {
                int count = 0;
                ObjectSet o = new ObjectSet();
                // The WHERE starts empty, and " and " is inserted only when an earlier clause
                // exists. With userId -1, state None and no dates, an empty WHERE is passed on.
                string where = "";

                if (userId > -1)
                {
                    where = "userId=" + userId;
                }
                if (state != OrderState.None)
                {
                    if (where.Length > 0)
                        where += " and ";
                    where +=  " state=" + (int)state;
                }
                // The date range applies only when both ends are set. A single bound of
                // DateTime.MinValue disables the whole range.
                if (sd != System.DateTime.MinValue && ed != System.DateTime.MinValue)
                {
                    if (where.Length > 0)
                        where += " and ";
                    where += " CreateDate between '" + sd .ToString()+ "' and '" + ed.ToString() + "'";
                }

                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count, "orderid desc");
                o.TotalCount = count;

                while (idr.Read())
                {
                    o.List.Add((Order)ObjectConverter.FillObject(idr, typeof(Order), false));
                }
                idr.Close();
                return o;
            }//end using
        }

        public ObjectSet GetProducts(int channelID, string priceInterval, int pageIndex, int pageSize, Meta.Web.Common.SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_product"))
            {
                List<string> wheres = new List<string>();

                if (channelID > -1)
                    wheres.Add(" channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelID, true) + ")");
                // Rows whose ExpiryDate is earlier than the database server's current time are
                // excluded.
                wheres.Add("getdate()<=ExpiryDate");
                wheres.Add("state=" + 1);
                // priceInterval must be "min-max" and split into exactly two parts, otherwise an
                // Exception carrying the raw text is thrown. A leading minus sign, as in "-5-10",
                // yields three parts and also throws. A null interval fails at Split.
                string[] prices=priceInterval.Split('-');
                if (prices.Length != 2)
                    throw new Exception(priceInterval);
                decimal minPrice, maxPrice;
                // Parsing uses the invariant culture and NumberStyles.Number, so thousands
                // separators are accepted. For example "1,000-2,000" parses to 1000 and 2000.
                if (!decimal.TryParse(prices[0], NumberStyles.Number, CultureInfo.InvariantCulture, out minPrice)
                    || !decimal.TryParse(prices[1], NumberStyles.Number, CultureInfo.InvariantCulture, out maxPrice))
                    throw new Exception(priceInterval);
                // Both bounds are inclusive and formatted invariantly, so the example above
                // becomes "price>=1000 and price<=2000".
                wheres.Add(string.Format(CultureInfo.InvariantCulture, "price>={0} and price<={1}", minPrice, maxPrice));
               
                string where = string.Join(" and ", wheres.ToArray());

                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();
                int count;
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;

                while (idr.Read())
                {
                    o.List.Add((Product)ObjectConverter.FillObject(idr, typeof(Product), false));
                }
                idr.Close();
                return o;
            }//end using
        }
        //搜索的通用方法
        public ObjectSet Search(int channelID,int brandId, string keyWord, decimal minPrice,decimal maxPrice, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_product"))
            {
                List<string> wheres = new List<string>();

                if (channelID > -1)
                    wheres.Add(" channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelID, true) + ")");
                if (brandId > -1)
                    wheres.Add("brandId=" + brandId);
                // The keyword is optional. When present, its escaped form is matched as a
                // substring of subject.
                if (!String.IsNullOrEmpty(keyWord))
                    wheres.Add("( subject like '%" + SqlHelper.EscapeString(keyWord) + "%')");
                wheres.Add("getdate()<=ExpiryDate");
                //条件为大于小于 2007-12-12
                wheres.Add(" Price >" +minPrice.ToString(CultureInfo.InvariantCulture)+" AND Price<"+maxPrice.ToString(CultureInfo.InvariantCulture));
                wheres.Add("state=" + 1);

                string where = string.Join(" and ", wheres.ToArray());

                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();
                int count;
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;

                while (idr.Read())
                {
                    o.List.Add((Product)ObjectConverter.FillObject(idr, typeof(Product), false));
                }
                idr.Close();
                return o;
            }//end using
        }
        //根据栏目插叙相关产品
        public ObjectSet GetProducts(int channelID, int brandId,int sortId, int recommend, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_product"))
            {
                List<string> wheres = new List<string>();

                // Channel, brand and sort filters are each skipped at -1. The sort id goes through
                // GetEnumChilds, while the channel goes through GetChannelChilds.
                if (channelID > -1)
                    wheres.Add(" channelid in (" + SqlPortalDataProvider.GetChannelChilds(channelID, true) + ")");
                if (brandId>-1)
                    wheres.Add("brandId=" + brandId);
                if (sortId >-1)
                    wheres.Add("sortId in ( "+SqlCommonDataProvider.GetEnumChilds(sortId,true)+")");
                wheres.Add("getdate()<=ExpiryDate");
                // Here the test is >-1 rather than >0, so recommend 0 is a real filter matching
                // '%|0|%'.
                if (recommend>-1)
                    wheres.Add(" recommends like '%|" + recommend + "|%'");
                wheres.Add("state=" + 1);

                string where = string.Join(" and ", wheres.ToArray());

                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();
                int count;
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;

                while (idr.Read())
                {
                    o.List.Add((Product)ObjectConverter.FillObject(idr, typeof(Product), false));
                }
                idr.Close();
                return o;
            }//end using
        }

        //根据关联套拿产品
        public List<Product> GetProducts(string suitName)
        {
            using (DataProvider dp = new DataProvider("cms_product"))
            {
                List<Product> productList=new List<Product>();

                // Returns every row with this exact suitName, with no state, expiry or ordering
                // condition.
                IDataReader idr = dp.GetDataReader(" suitName='"+SqlHelper.EscapeString(suitName)+"'");
                while (idr.Read())
                {
                    // The result is added with 'as', so a FillObject result that is not a Product
                    // is added as null instead of throwing.
                    productList.Add(ObjectConverter.FillObject(idr, typeof(Product),false) as Product);
                }
                idr.Close();
                return productList;
            }
            
        }

        public ObjectSet GetPromotionProducts(int brandId,int sortId,int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_product"))
            {
                List<string> wheres = new List<string>();

                // Unlike the other product queries, there is no channel or expiry filter here.
                if (brandId > -1)
                    wheres.Add("brandId=" + brandId);
                if (sortId > -1)
                    wheres.Add("sortId in ( " + SqlCommonDataProvider.GetEnumChilds(sortId, true) + ")");
            
                wheres.Add("state=" + 1);

                //促销时间的条件
                wheres.Add(" (PromotionBeginDate <= getdate() and PromotionEndDate>=getdate())");
                string where = string.Join(" and ", wheres.ToArray());

                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();
                int count;
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;

                while (idr.Read())
                {
                    o.List.Add((Product)ObjectConverter.FillObject(idr, typeof(Product), false));
                }
                idr.Close();
                return o;
            }//end using
        }


        /// <summary>
        /// Mirrors BrandAccess on cms_orders: any action other than Create or Delete updates, and
        /// Delete passes only OrderId.
        /// </summary>
        public int OrderAccess(Order order, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                return ObjectConverter.ObjectOperate(order, "cms_orders", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                return ObjectConverter.ObjectOperate(order.OrderId, "cms_orders", Operate.Delete);
            }
            else
            {
                return ObjectConverter.ObjectOperate(order, "cms_orders", Operate.Update);
            }
        }

        //收货地址
        public Consignee GetConsignee(int consId)
        {
            using (DataProvider dp = new DataProvider("cms_Consignee"))
            {
                // Returns null when no consignee row matches consId.
                IDataReader idr = dp.GetDataReader("consigneeid=" + consId);
                object obj = ObjectConverter.FillObject(idr, typeof(Consignee), true);
                return (obj == null ? null : (Consignee)obj);
            }
        }
        public List<Consignee> GetConsignees(int userId)
        {
            using (DataProvider dp = new DataProvider("cms_Consignee"))
            {
                List<Consignee> list = new List<Consignee>();

                // Returns every consignee of the user, in whatever order the database yields,
                // since no sort is given.
                IDataReader idr = dp.GetDataReader("userid=" + userId);
                while (idr.Read())
                {
                    list.Add((Consignee)ObjectConverter.FillObject(idr, typeof(Consignee), false));
                }
                idr.Close();
                return list;
            }
        }

        /// <summary>
        /// Same dispatch as BrandAccess and OrderAccess, but the ObjectOperate result is discarded.
        /// </summary>
        public void ConsigneeAccess(Consignee cons, ObjectAction action)
        {
            if (action == ObjectAction.Create)
            {
                ObjectConverter.ObjectOperate(cons, "cms_Consignee", Operate.Create);
            }
            else if (action == ObjectAction.Delete)
            {
                ObjectConverter.ObjectOperate(cons.ConsigneeId, "cms_Consignee", Operate.Delete);
            }
            else
            {
                ObjectConverter.ObjectOperate(cons, "cms_Consignee", Operate.Update);
            }
        }

        //积分方式实现
        public void ClearScore(string number)
        {
            using (MetaSqlHelper msh = new MetaSqlHelper())
            {
                // Deletes every score cache row with this number, whatever its user.
                msh.Execute("delete from cms_ScoreCache where number='" + SqlHelper.EscapeString(number) + "'");
            }

        }
        public List<ScoreCache> GetScores(int userId, string number)
        {
            using (DataProvider dp = new DataProvider("cms_ScoreCache"))
            {
                List<ScoreCache> list = new List<ScoreCache>();
                // The WHERE starts empty and each condition is added only when present.
                string where = "";
                // Only positive user ids filter, so 0 and -1 both mean "any user". With no number
                // either, the WHERE stays empty.
                if (userId > 0)
                    where = " userid=" + userId ;
                if (!String.IsNullOrEmpty(number))
                {
                    if (where.Length > 0)
                        where += " and ";
                    where += " number='" + SqlHelper.EscapeString(number) + "'";
                }
                IDataReader idr = dp.GetDataReader(where);
                while (idr.Read())
                {
                    list.Add((ScoreCache)ObjectConverter.FillObject(idr, typeof(ScoreCache), false));
                }
                idr.Close();
                return list;
            }
        }

        public void InserScore(ScoreCache sc)
        {
            // Inserts the object as a new cms_ScoreCache row, and ObjectOperate's result is not
            // returned.
            ObjectConverter.ObjectOperate(sc, "cms_ScoreCache", Operate.Create);
        }
        #endregion
        #region IDownloadDataProvider Members


        public ObjectSet GetDownloads(int sortId, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_download"))
            {
                List<string> wheres = new List<string>();
                // Sort ids are expanded through GetEnumChilds, and only state-1 downloads are
                // returned.
                if (sortId > -1)
                    wheres.Add("sortId in ( " + SqlCommonDataProvider.GetEnumChilds(sortId, true) + ")");
                wheres.Add("state=" + 1);
                string where = string.Join(" and ", wheres.ToArray());
                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();
                int count;
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;
                while (idr.Read())
                {
                    o.List.Add((Download)ObjectConverter.FillObject(idr, typeof(Download), false));
                }
                idr.Close();
                return o;
            }//end using
        }

        #endregion

        #region ICategoryDataProvider 成员

        /// <summary>
        /// Both sortId and location are expanded through GetEnumChilds, so each matches its given
        /// value's list rather than a single id. Either filter is skipped at -1.
        /// </summary>
        public ObjectSet GetCategories(int sortId, int location, int pageIndex, int pageSize, SortOrder sortOrder)
        {
            using (DataProvider dp = new DataProvider("cms_category"))
            {
                List<string> wheres = new List<string>();
                if (sortId > -1)
                    wheres.Add("sortId in ( " + SqlCommonDataProvider.GetEnumChilds(sortId, true) + ")");
                if (location > -1)
                    wheres.Add("location in ( " + SqlCommonDataProvider.GetEnumChilds(location, true) + ")");
                wheres.Add("state=" + 1);
                string where = string.Join(" and ", wheres.ToArray());
                where += SqlHelper.GetSqlOrder(sortOrder);
                ObjectSet o = new ObjectSet();
                int count;
                IDataReader idr = dp.GetDataReader(pageSize, pageIndex, where, out count);
                o.TotalCount = count;
                while (idr.Read())
                {
                    o.List.Add((Category)ObjectConverter.FillObject(idr, typeof(Category), false));
                }
                idr.Close();
                return o;
            }//end using
        }

        #endregion
    }
}

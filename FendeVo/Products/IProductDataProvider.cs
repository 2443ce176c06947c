/*
 * Lists the order states shared by the order code. It also declares the storage operations for
 * orders, brands, products, consignees and score records that the Orders, Brands, ProductManager
 * and ScoreCache classes call. OrderView moves an order from None or Verifying to Dispatching,
 * from Received to Success, and into Termination or Bad. The state's int value is passed in the
 * manageorders list links and to GetOrderToatl.
 */
namespace FendeVo.Products {
    /// <summary>
    /// The numbers matter outside this enum. OrderView casts the state to int for list links and
    /// redirects to the list with -1, the same value as None. Changing a value changes those links
    /// and the filter the provider receives.
    /// </summary>
    public enum OrderState {
        /// <summary>
        /// The provider docs for GetOrderToatl say -1 returns the total of all orders, so None is
        /// also used to request the overall count.
        /// </summary>
        None = -1, //未处理
        /// <summary>
        /// The only state in which OrderView offers deletion. btNext moves it to Dispatching.
        /// </summary>
        Verifying = 0, //待处理
        /// <summary>
        /// While Dispatching, OrderView offers only termination, plus payment and shipping
        /// confirmation until those are done.
        /// </summary>
        Dispatching = 1, //配送中
        /// <summary>
        /// btNext moves Received to Success and then finishes the buyer's scores.
        /// </summary>
        Received = 2, //已收货
        /// <summary>
        /// An end state set by btOver: OrderView hides all actions.
        /// </summary>
        Termination = 3, //终止
        /// <summary>
        /// An end state reached only from Received.
        /// </summary>
        Success = 4, //成功
        /// <summary>
        /// Set by the delete button in place of removing the order. It is an end state with no
        /// actions.
        /// </summary>
        Bad = 5, //费弃
    }

    /// <summary>
    /// IProductDataProvider。
    /// </summary>
    public interface IProductDataProvider {
        #region 操作订单表

        /// <summary>
        /// 操作订单
        /// </summary>
        /// <param name="order"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        int OrderAccess(Order order, Meta.Web.Common.ObjectAction action);

        /// <summary>
        /// 返回订单
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        Order GetOrder(int orderId);

        /// <summary>
        /// 获取一批订单
        /// </summary>
        /// <param name="state"></param>
        /// <param name="userId"></param>
        /// <param name="sd"></param>
        /// <param name="ed"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Meta.Web.Common.ObjectSet GetOrders(OrderState state, int userId, System.DateTime sd, System.DateTime ed, int pageIndex, int pageSize);

        /// <summary>
        /// 更改订单状态
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="state"></param>
        void ChanageState(int orderId, OrderState state);

        /// <summary>
        /// 查找订单
        /// </summary>
        /// <param name="number">编号</param>
        /// <returns>订单集合</returns>
        System.Collections.Generic.List<Order> GetOrders(string number);

        /// <summary>
        /// 获取状态对应的订单数量
        /// </summary>
        /// <param name="state">订单状态，为-1是返回的是总条数。</param>
        /// <returns>订单数量</returns>
        int GetOrderToatl(OrderState state);
        #endregion

        #region 操作品牌表

        /// <summary>
        /// 返回品牌连接表
        /// </summary>
        /// <param name="sortId"></param>
        /// <param name="groupId"></param>
        /// <param name="recommendation">是否推荐</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">页容量</param>
        /// <returns></returns>
        Meta.Web.Common.ObjectSet GetBrands(int sortId, int groupId, int recommendation, int pageIndex, int pageSize);

        /// <summary>
        /// 返回品牌连接表
        /// </summary>
        /// <param name="word">关键字</param>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">页容量</param>
        /// <returns></returns>
        Meta.Web.Common.ObjectSet GetBrands(string word, int pageIndex, int pageSize);

        /// <summary>
        /// 返回下层品牌链接表
        /// </summary>
        /// <param name="parentId">上层品牌编号</param>
        /// <returns></returns>
        System.Collections.Generic.List<Brand> GetBrands(int parentId);

        /// <summary>
        /// 返回一个品牌
        /// </summary>
        /// <param name="brandId"></param>
        /// <returns></returns>
        Brand GetBrand(int brandId);

        /// <summary>
        /// 品牌操作
        /// </summary>
        /// <param name="brand"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        int BrandAccess(Brand brand, Meta.Web.Common.ObjectAction action);

        /// <summary>
        /// 根据分类获取品牌，无层次结构
        /// </summary>
        /// <param name="sortId"></param>
        /// <returns></returns>
        System.Collections.Generic.List<Brand> GetBrandsForSort(int sortId);

        /// <summary>
        /// 根据分类获取品牌，有层次结构
        /// </summary>
        /// <param name="sortId"></param>
        /// <returns></returns>
        System.Collections.Generic.List<Brand> GetBrandsForSortF(int sortId);
        #endregion

        #region 产品查询

        /// <summary>
        /// 取折扣产品
        /// </summary>
        /// <param name="brandId"></param>
        /// <param name="sortId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortOrder"></param>
        /// <returns></returns>
        Meta.Web.Common.ObjectSet GetPromotionProducts(int brandId, int sortId, int pageIndex, int pageSize, Meta.Web.Common.SortOrder sortOrder);

        /// <summary>
        /// 返回产品信息
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="brandId">-1 为忽略条件</param>
        /// <param name="sortId"></param>
        /// <param name="recommendation">1:推荐; 0:不推荐</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortOrder"></param>
        /// <returns></returns>
        Meta.Web.Common.ObjectSet GetProducts(int channelID, int brandId, int sortId, int recommendation, int pageIndex, int pageSize, Meta.Web.Common.SortOrder sortOrder);

        /// <summary>
        /// 检索商品
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="priceInterval"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortOrder"></param>
        /// <returns></returns>
        Meta.Web.Common.ObjectSet GetProducts(int channelID, string priceInterval, int pageIndex, int pageSize, Meta.Web.Common.SortOrder sortOrder);

        /// <summary>
        /// 搜索。
        /// </summary>
        /// <param name="channelID"></param>
        /// <param name="brandId"></param>
        /// <param name="keyWord"></param>
        /// <param name="minPrice"></param>
        /// <param name="maxPrice"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="sortOrder"></param>
        /// <returns></returns>
        Meta.Web.Common.ObjectSet Search(int channelID, int brandId, string keyWord, decimal minPrice, decimal maxPrice, int pageIndex, int pageSize, Meta.Web.Common.SortOrder sortOrder);

        /// <summary>
        /// 根据套装名查找属于该套装的所有子产品
        /// </summary>
        /// <param name="suitName"></param>
        /// <returns></returns>
        System.Collections.Generic.List<Product> GetProducts(string suitName);
        #endregion

        #region 收货人
        /// <summary>
        /// 返回收货人
        /// </summary>
        /// <param name="consId"></param>
        /// <returns></returns>
        Consignee GetConsignee(int consId);

        /// <summary>
        /// 返回收货人表
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        System.Collections.Generic.List<Consignee> GetConsignees(int userId);

        /// <summary>
        /// 操作收货人
        /// </summary>
        /// <param name="cons"></param>
        /// <param name="action"></param>
        void ConsigneeAccess(Consignee cons, Meta.Web.Common.ObjectAction action);
        #endregion

        #region 积分
        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="sc"></param>
        void InserScore(ScoreCache sc);

        /// <summary>
        /// 清除
        /// C-End.
        /// CS-Checkout.
        /// LE-Login.
        /// END-Out.
        /// </summary>
        /// <param name="number"></param>
        void ClearScore(string number);

        /// <summary>
        /// 获取
        /// C-End.
        /// CS-Checkout.
        /// LE-Login.
        /// END-Out.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        System.Collections.Generic.List<ScoreCache> GetScores(int userId, string number);
        #endregion
    }
}

/*
 * Shared enumerations for data access, plus the IDataProvider contract that DataHelper forwards
 * its calls to. Several enums give extra names to an existing value. A switch therefore cannot
 * list two aliases of one member, and ToString may return any of the names that share a value.
 * IDataProvider groups object reads and writes, table column management, extension field data and
 * raw SQL execution behind one interface. That lets DataHelper load an implementation chosen by
 * database type.
 */
using System.Data;
using System;
using System.Collections.Generic;
namespace Meta.Data
{
	#region general enumerations 基本枚举类型(enumerations)

	
	/// <summary>
	/// 操作类型
	/// </summary>
	public enum ActionType
	{
		/// <summary>
		/// 新建
		/// </summary>
		Create,
		/// <summary>
		/// 更新
		/// </summary>
		Update,
		/// <summary>
		/// 删除
		/// </summary>
		Delete,
		// 调用者使用的同义名称
		Insert = Create, Add = Create, New = Create, Append = Create,
		/// <summary>
		/// Each alias has the same value as Create, Update or Delete (0, 1 or 2). Casts,
		/// comparisons and storage treat Edit exactly like Update, and Insert exactly like Create.
		/// </summary>
		Modify = Update, Edit = Update, Alter = Update,
		/// <summary>
		/// The members after the aliases are given explicit values, so Check, Read and
		/// CommandExecute are 3, 4 and 5 and do not overlap the three base operations.
		/// </summary>
		Remove = Delete, Erase = Delete,
		/// <summary>
		/// 审核
		/// </summary>
		Check = 3,
		/// <summary>
		/// 读取 (权限操作项)
		/// </summary>
		Read = 4,
		/// <summary>
		/// 执行命令 (如投票)
		/// </summary>
		CommandExecute = 5
	}

	/// <summary>
	/// 查询样式
	/// </summary>
	public enum QueryStyle
	{
		/// <summary>
		/// Select 语句
		/// </summary>
		Select,
		/// <summary>
		/// Delete 语句
		/// </summary>
		Delete,
		/// <summary>
		/// Update 语句
		/// </summary>
		Update,
		/// <summary>
		/// Insert 语句
		/// </summary>
		Insert
	}

	/// <summary>
	/// 逻辑操作类型
	/// </summary>
	public enum LogicalOperator
	{
		/// <summary>
		/// and
		/// </summary>
		And,
		/// <summary>
		/// or
		/// </summary>
		Or,
		/// <summary>
		/// AND and OR have the same values as And and Or, 0 and 1.
		/// </summary>
		AND = And, OR = Or
	}
  
   /// <summary> 
   /// SortOrderFlags, in addition to "None", can be a combination of any of the following
   /// </summary>
   [Flags]
   public enum SortOrderFlags : short
   {
      /// <summary>
      /// Do not sort at all
      /// </summary>
      None           = 0,
      /// <summary>
      /// Sort by CreatedDate to the order the news were posted
      /// </summary>
      CreatedDate    = 1,     
      /// <summary>
      /// Sort by CreatedDate descending
      /// </summary>
      CreatedDateDesc= 2,     
      /// <summary>
      /// Sort by TotalView in the order article views
      /// </summary>
      TotalView      = 4,     
      /// <summary>
      /// Sort by TotalView in descending order
      /// </summary>
      TotalViewDesc  = 8,     
      /// <summary>
      /// Sort by the defined SortOrder
      /// </summary>
      SortOrder      = 16,
      /// <summary>
      /// Desc is not a separate bit; it equals CreatedDateDesc (2). For example, CreatedDate |
      /// TotalViewDesc is 1 | 8 = 9, and testing that value for Desc only checks the
      /// CreatedDateDesc bit.
      /// </summary>
      Desc = CreatedDateDesc
   }

	/// <summary>
	/// 表示读取数据的排列类型
	/// </summary>
	public enum SortOrderType
	{
      /// <summary>
      /// 顺序添加
      /// </summary>
		Ascending=0,  
        /// <summary>
        /// 倒序添加
        /// </summary>
		Descending=1,
        /// <summary>
        /// 随机读取
        /// </summary>
		Rand=2,
        /// <summary>
        /// 随机读取方式2
        /// </summary>
		RandBy=3,
		/// <summary>
		/// Asc, Desc and DESC are aliases of 0 and 1. Rand and RandBy have no alias.
		/// </summary>
		Asc = Ascending, Desc = Descending, DESC = Descending
   }


	/// <summary>
	/// 审核状态（未知，草稿，禁止，通过）
	/// </summary>
     public enum ApproveState
     {
         /// <summary>
         /// 未知，或则不用审核
         /// </summary>
         None=-1,
            /// <summary>
            /// 草稿
            /// </summary>
         Draft=0,
            /// <summary>
            /// 等待审核
            /// </summary>
         Wait=1,
            /// <summary>
            /// 通过
            /// </summary>
         Allow=2,
            /// <summary>
            /// 禁止
            /// </summary>
         Deny=3,
         /// <summary>
         /// 查询时不限审核状态
         /// </summary>
         All=-2,
         /// <summary>
         /// 标记为删除
         /// </summary>
         Deleted=4,
         // 调用者使用的同义名称
         WaitingSubmit = Draft,
         /// <summary>
         /// Many workflow names share one stored value. Submitted, UnApprove, AppflowApproving and
         /// the other names on these two lines all store as 1, like Wait, so they cannot be told
         /// apart once stored. All is -2 and None is -1, both below Draft at 0.
         /// </summary>
         Submitted = Wait, WaitForApprove = Wait, WaitingApprove = Wait, Stayed = Wait, NotApproved = Wait,
         UnApprove = Wait, AppflowApproving = Wait, Including = Wait,
         /// <summary>
         /// Approved, Normal, RetApproving and the other names here store as 2, like Allow. The
         /// deny names on the last line store as 3, and WaitingSubmit is Draft at 0.
         /// </summary>
         Approved = Allow, Yes = Allow, Passed = Allow, Publish = Allow, Approval = Allow, Verified = Allow,
         Normal = Allow, RetApproving = Allow,
         Denied = Deny, Rejected = Deny, RetrialFailed = Deny
     }

	/// <summary>
	/// 异常显示类型 扩展，用于跟踪和指明发生异常的原因和地点，如果值为负数表示不存在相应的数据。
	/// </summary>
	public enum MDExceptionType
	{
		/// <summary>
		/// 异常
		/// </summary>
		UnknownError = -1,
        /// <summary>
        /// 实体未找到
        /// </summary>
		EntityNotFound = 0,
        /// <summary>
        /// 数据表未找到
        /// </summary>
		DataTableNotFound = 1,
        /// <summary>
        /// 执行被禁止
        /// </summary>
		ExecuteDenied = 2
	}

	#endregion

    /// <summary>
    /// 描述一个数据对象的提供类的接口
    /// </summary>
    public interface IDataProvider
    {
        #region GetDataList和GetData
        /// <summary>
        ///  数据操作
        /// </summary>
        /// <memo>
        /// 此函数不会检测数据的特性。没有数据结果返回。专门用来进行新增
        /// 修改 删除等操作 不要用来进项插入操作
        /// 此函数将会直接影响数据库数据并且没有控制。确保一个事物的完整性。
        /// 属于DataHelper.Execute的核心操作
        /// </memo>
        /// <param name="o"></param>
        /// <param name="action"></param>
        void Execute(object o, ActionType action);
        /// <summary>
        /// 创建、更新和删除操作
        /// </summary>
        /// <memo>
        /// 此函数用于专门优化数据库访问
        /// </memo>
        /// <param name="o"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        int Access(object o, ActionType action);
        /// <summary>
        /// 创建、更新和删除操作
        /// </summary>
        /// <memo>
        /// 此函数用于专门优化数据库访问
        /// </memo>
        /// <param name="code"></param>
        /// <param name="o"></param>
        /// <param name="action"></param>
        /// <returns>返回影响的行数</returns>
        int Access(string code, object o, ActionType action);
        /// <summary>
        /// 获取一个数据集(数据集对象)
        /// </summary>
        /// <param name="q"></param>
        /// <returns></returns>
        ObjectSet GetList(Query q);
        /// <summary>
        /// 得到一个数据
        /// </summary>
        /// <param name="t"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        object Get(System.Type t, int id);
        /// <summary>
        /// 得到一个数据
        /// </summary>
        /// <param name="code"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        object Get(string code, int id);
        /// <summary>
        /// 数据操作
        /// </summary>
        /// <memo>
        /// 此函数不会检测数据的特性。没有数据结果返回。专门用来进行新增
        /// 修改 删除等操作 不要用来进项插入操作。
        /// 此函数用于专门优化数据库访问
        /// </memo>
        /// <param name="code"></param>
        /// <param name="o"></param>
        /// <param name="action"></param>
        void Execute(string code, object o, ActionType action);

        #endregion


        #region Table Action

        /// <summary>
        /// 获得数据表的所有字段属性
        /// </summary>
        /// <returns></returns>
        DbFieldInfo[] GetTableFields();

        /// <summary>
        /// 更新或者创建一个数据字段
        /// </summary>
        /// <param name="field"></param>
        /// <param name="action"></param>
        void CreateOrUpdateDbField(DbFieldInfo field, ActionType action);

        #endregion

        #region ExtendData

        /// <summary>
        /// 获取扩展数据
        /// </summary>
        /// <param name="rowId"></param>
        /// <param name="ownerType"></param>
        /// <param name="datatype"></param>
        /// <returns></returns>
        ExtendRow GetExtendRow(int rowId, int ownerType, int datatype);
        /// <summary>
        /// 扩展数据操作
        /// </summary>
        /// <param name="row"></param>
        /// <param name="action"></param>
        void ExtendRowAccess(ExtendRow row, ActionType action);
        /// <summary>
        /// 得到扩展字段列表
        /// </summary>
        /// <param name="datatype"></param>
        /// <returns></returns>
        List<ExtendField> GetFields(int datatype);
        /// <summary>
        /// 得到扩展字段
        /// </summary>
        /// <param name="fieldId"></param>
        /// <returns></returns>
        ExtendField GetField(int fieldId);

        #endregion

        #region sql
        /// <summary>
        /// 直接执行Sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        object ExecuteSql(string sql);
        /// <summary>
        /// 执行Sql语句返回数据读取器
        /// </summary>
        IDataReader ExecuteReader(string sql);

        #endregion
    }
}

/*
 * Provides data access for approval workflows: the path definitions (Appflow), the per-content
 * approval records (AppflowData) and the workflow instances (AppflowInstance). The static
 * constructor asks DataHelper once for the provider registered under DataProviderName, and
 * Instance hands that object to every caller. Each virtual method builds a Query, or passes an
 * entity straight to DataHelper.Get, GetList or Access, so a subclass can override any single
 * step. Lookups by content match the Guid in its string form.
 */
using System;
using System.Collections.Generic;
using Meta.Data;
using Meta.Passport;

using Meta.Contents;

namespace Meta.Contents
{
    /// <summary>
    /// 审批路径数据操作类
    /// </summary>
    public abstract class ApprovalflowDataProvider
    {
        #region Init Code

        /// <summary>
        /// Key passed to DataHelper.GetProvider to find the concrete subclass that serves as the
        /// shared instance.
        /// </summary>
        public static readonly string DataProviderName = "ApprovalflowDataProvider";

        private static ApprovalflowDataProvider _defaultInstance = null;


        static ApprovalflowDataProvider()
        {
            // Construct an instance of this class
            CreateDefaultProvider();
        }

        /// <summary>
        /// Returns the object built by the static constructor; there is no later retry, so if that
        /// lookup failed this returns null for the life of the application.
        /// </summary>
        public static ApprovalflowDataProvider Instance()
        {

            return _defaultInstance;
        }
        static void CreateDefaultProvider()
        {
            // Create an instance of the Provider object on application startup; all pages will
            // use this instance.


            if (_defaultInstance == null)
            {
                // The "as" cast yields null when the registered provider is not an
                // ApprovalflowDataProvider, and Instance then returns null.
                _defaultInstance = DataHelper.GetProvider(DataProviderName) as ApprovalflowDataProvider;
            }

        }


        #endregion


        #region Approvalflow Path
        /// <summary>
        /// 获取一个审批路径
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual Appflow GetAppflow(int id)
        {
            return DataHelper.Get(typeof(Appflow), id) as Appflow;
        }

        

        public virtual List<Appflow> GetAppflows()
        {
            ObjectSet os= DataHelper.GetList(new Query(typeof(Appflow)));
            // Each loaded object is cast with "as", so any entry that is not an Appflow becomes
            // null in the returned list.
            return os.List.ConvertAll<Appflow>(obj=>obj as Appflow);
        }

        public virtual void UpdateAppflow(Appflow flow, ActionType at) {

            DataHelper.Access(flow, at);
        }
        #endregion


        public virtual List<AppflowData> GetAppflowData(Guid contentId)
        {
            Query q = new Query(typeof(AppflowData));
            // Filters on the content id in its string form; the third argument is passed to
            // Query.AddParam unchanged.
            q.AddParam("contentId", contentId.ToString(),true);

            ObjectSet os = DataHelper.GetList(q);

            return os.List.ConvertAll<AppflowData>(obj=>obj as AppflowData);
        }
        
        
        /// <summary>
        /// 获取审批实例
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="contenttype"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <returns></returns>
        public virtual ObjectSet GetAppflowInfoByUserId(int userId,string contenttype, int pagesize, int pageindex)
        {

            Query query = new Query(typeof(AppflowInstance));
            // The paging values go to the query unchanged; this method does no range checking of
            // its own.
            query.PageIndex = pageindex;
            query.PageSize = pagesize;

            List<Role> roles=Roles.GetRolesForUser(userId);
            // A user with no roles gets an empty ObjectSet, and no query is run.
            if (roles.Count == 0)
            {
                return new ObjectSet();
            }


            List<string> ids = new List<string>();
            foreach (Role r in roles)
            {
                ids.Add(r.RoleId.ToString());
            }

            // Builds an "in" clause from the role ids; for roles 3 and 7 the value is "(3,7)".
            query.AddParam("roleid","(" + String.Join(",", ids.ToArray()) + ")","in");

            // A null or empty content type leaves the query unfiltered by type, so instances of
            // every type are returned.
            if(!string.IsNullOrEmpty(contenttype)){
                query.AddParam("contenttype", contenttype, true);
            }
            ObjectSet setter = DataHelper.GetList(query);


            return setter;
        }

        /// <summary>
        /// 创建Appflow实例数据
        /// </summary>
        /// <param name="log"></param>
        public virtual void CreateAppflowData(AppflowData log)
        {
           
            DataHelper.Access(log, ActionType.Insert);
        }

        /// <summary>
        /// 更新流程实例
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="at"></param>
        public virtual void UpdateAppflowInstance(AppflowInstance inst, ActionType at)
        {
            
            DataHelper.Access(inst,at);
        }

        /// <summary>
        /// 根据内容iD获取实例
        /// </summary>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public virtual AppflowInstance GetAppflowInstance(Guid contentId)
        {
            Query q = new Query(typeof(AppflowInstance));
            q.AddParam("contentId", contentId.ToString(),true);

            ObjectSet os= DataHelper.GetList(q);

            // When nothing matches the content id, the result is null rather than an empty
            // instance.
            if (!os.HasData)
            {
                return null;
            }
            // When several instances share the content id, the first one in the returned list is
            // used.
            return os.List[0] as AppflowInstance;
        }
    }

   


}

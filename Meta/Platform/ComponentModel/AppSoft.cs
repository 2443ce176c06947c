/*
 * Keeps the local list of installed applications as AppSoft rows accessed through DataHelper.
 * Install replaces any row with the same code, and the lookups read rows back by code or all at
 * once.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Meta.Data;

namespace Meta.Platform.ComponentModel
{
    /// <summary>
    /// 应用程序，模块管理
    /// </summary>
    public class AppSoft : BaseObject
    {
       private int id;       

       public int Id
       {
           get { return id; }
           set { id = value; }
       }
       private string code;
       public string Code
       {
           get { return code; }
           set { code = value; }
       }
       /// <summary>
       /// 安装
       /// </summary>
       /// <param name="code"></param>
       /// <returns></returns>
       public static int Install(string code)
       {
           // Installing again removes the old row first, so each code is recorded once. The return
           // value is DataHelper.Access's result for the insert.
           AppSoft app = GetAppSoft(code);
           if (app != null)
           {
               DataHelper.Access(app,ActionType.Delete);
           }
           app = new AppSoft();
           app.Code = code;
           return DataHelper.Access(app);
       }
       /// <summary>
       /// 获取指定的AppSoft
       /// </summary>
       /// <param name="code"></param>
       /// <returns></returns>
       public static AppSoft GetAppSoft(string code)
       {
           Query q = new Query(typeof(AppSoft));
           q.AddParam("code", code,true);       
           ObjectSet os= DataHelper.GetList(q);
           if (os.HasData)
           {
               // When several rows match, the first one returned by GetList wins.
               return os.List[0] as AppSoft;
           }
           return null;
       }

       /// <summary>
       /// 获取所有应用程序
       /// </summary>
       /// <returns></returns>
       public static List<object> GetApps()
       {
           Query q = new Query(typeof(AppSoft));                   
           ObjectSet os = DataHelper.GetList(q);
           return os.List;
       }
       /// <summary>
       /// 获取下一个应用的Id
       /// </summary>
       public static int NextAppId
       {
           get
           {
               List<object> objs = GetApps();
               // With no installed apps the first id is 100. Otherwise it is one past the Id of
               // the last item in GetList's order; for example, a last Id of 104 gives 105.
               if (objs.Count == 0) return 100;
               return (objs[objs.Count - 1] as AppSoft).Id + 1;
           }
       }
    }
}

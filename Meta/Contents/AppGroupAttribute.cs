/*
 * Holds an application id, given as a GUID string, on a class and reads it back from a class's
 * type; a string that does not parse and a class without the attribute both yield Guid.Empty.
 */
using System;

namespace Meta.Contents
{
    /// <summary>
    /// 在线支付所属分类特性
    /// </summary>
   [AttributeUsage(AttributeTargets.Class,Inherited=false)]
    public sealed class AppGroupAttribute:Attribute
    {
       Guid _appId;
       public Guid AppId
       {
           get { return _appId; }
           set { _appId = value; }
       }
       public AppGroupAttribute(string appId)
       {
           try
           {
               // A null or malformed string lands in the catch and gives Guid.Empty.
               _appId = new Guid(appId);
           }
           catch
           {
               _appId = Guid.Empty;
           }
       }

       /// <summary>
       /// 获取支付类型所属的应用id
       /// </summary>
       /// <param name="payType">Type类型</param>
       /// <returns>应用id</returns>
       public static Guid GetAppIdByPayCall(Type payType)
       {
           object[] attrs = Attribute.GetCustomAttributes(payType);
           foreach (var item in attrs)
           {
               if (item.GetType() == typeof(AppGroupAttribute))
                   return (item as AppGroupAttribute).AppId;
           }
           return  Guid.Empty;

       }
    }
}

using System;
using System.Runtime.Remoting;
using Meta.Contents.Common;
using System.Runtime.Remoting.Messaging;
using Meta.Passport;

namespace Meta.Contents.Services
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remoting clients get a proxy and calls run in this
    /// process.
    /// </summary>
    public class RemoteProcessor: MarshalByRefObject,IRemoteProcessor
    {
        /// <summary>
        /// Never throws to the caller: on failure it returns null and stores a RemoteException
        /// under "LastError" in the call context, so callers must check that slot after a null
        /// result.
        /// </summary>
        public object Invoke(string typeKey,string method, params object[] args)
        {
            if (!Validate())
            {
                CallContext.SetData("LastError",new RemoteException(-1, "用户未登录!", "用户未登录!"));
                return null;
            }
            try
            {
                return TypeHelper.InvokeMethd(typeKey,method, args);
            }
            catch (Exception e)
            {
                CallContext.SetData("LastError", new RemoteException(-1, e.Message, e.ToString()));
                return null;
            }
        }

        /// <summary>
        /// True only when the call context holds a "UserToken" whose ServicesKey equals the MD5 of
        /// the configured "serviceskey", IsNULL is false, and Users.ValidateUser accepts its name
        /// and password.
        /// </summary>
        public bool Validate()
        {
            UserToken ut = CallContext.GetData("UserToken") as UserToken;
            if (ut!=null && ut.ServicesKey ==Meta.StringHelper.MD5(MetaConfig.GetSection("appsettings").Get("serviceskey")) && !ut.IsNULL && Users.ValidateUser(ut.UserName,ut.Password))
            {
                return true;
            }
            return false;
        }

    }

}

/*
 * Exposes one remotable entry point that forwards calls to RemoteServer. Failures are not thrown
 * back; they are stored in the call context instead.
 */
using System;
using Meta.Contents.Common;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;

namespace Meta
{
    /// <summary>
    /// 用于远程访问的对象
    /// return object by CallContext.GetData("LastError")
    /// </summary>
    public class RemoteObject : MarshalByRefObject, IRemoteObject
    {
        public object Invoke(string typeKey, string method, params object[] args)
        {
            try
            {
                return RemoteServer.InvokeMethd(typeKey, method, args);
            }
            catch (Exception ex)
            {
                // Callers get null on failure and must read "LastError" from the call context to
                // tell it from a null result.
                CallContext.SetData("LastError", new RemoteException(-1, ex.Message, ex.ToString()));
                return null;
            }
        }
    }
}

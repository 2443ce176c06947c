/*
 * Exposes RemoteObject over .NET Remoting and lets callers run a named method on an object looked
 * up by key. Register must run before remote clients connect, and the static registed flag makes
 * repeat calls do nothing.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Tcp;


namespace Meta
{
    public static class RemoteServer
    {
        private static bool registed;
        public static void Register()
        {
            // The flag is set only after both registrations succeed, so a failure leaves the next
            // call to try again. The type is registered as a Singleton at "RemoteObject.rem", so
            // one shared instance serves every client call.
            if (!registed)
            {
                //注册通道
                if (ChannelServices.RegisteredChannels.Length == 0)
                {
                    // A TCP channel is added only when none is registered yet, so an already
                    // registered channel is reused.
                    ChannelServices.RegisterChannel(new TcpChannel(), false);
                }

                //注册可被激活的类型
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(RemoteObject),
                    "RemoteObject.rem",
                    WellKnownObjectMode.Singleton
                    );

                registed = true;
            } 
        }

        /// <summary>
        ///  绑定调用方法
        /// </summary>
        public static object InvokeMethd(string typeKey, string method, params object[] args)
        {
            try
            {
                object instance = Assemblies.GetAssemblie(typeKey);
                if (instance == null)
                {
                    return null;
                }
                // The method name matches case-insensitively among public instance methods, with
                // args matched by the default binder. An unknown key yields null, and exceptions
                // thrown by the target arrive wrapped in TargetInvocationException.
                return instance.GetType().InvokeMember(method, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, instance, args);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}

/*
 * Carries an error code, message and trace text in readonly fields set once by the constructor. As
 * an ILogicalThreadAffinative it can flow with .NET Remoting call context. It does not derive from
 * Exception, so it cannot be thrown.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Xml.Serialization;

namespace Meta.Contents.Common
{
    /// <summary>
    /// 远程异常提示信息，需要返回 ILogicalThreadAffinative 类型
    /// </summary>
    [Serializable]
    public class RemoteException : ILogicalThreadAffinative
    {
        public readonly int Code;
        public readonly string Message;
        public readonly string Track;
        public RemoteException(int c, string m, string t) 
        {
            this.Code = c;
            this.Message = m;
            this.Track = t;
        }
    }
}

/*
 * Gives the Meta code its own exception type. It adds nothing beyond passing a message, an inner
 * exception or serialized state to ApplicationException.
 */
using System;
using System.Runtime.Serialization;

namespace Meta
{
    [Serializable()]
    public class MException : System.ApplicationException
    {
        public MException()
            : base() { }
        public MException(String message)
            : base(message) { }
        public MException(string message, Exception innerException)
            : base(message, innerException) { }
        public MException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}

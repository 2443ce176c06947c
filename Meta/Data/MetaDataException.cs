/*
 * Carries a data-layer error whose Message puts a prefix before the stored text, chosen by an
 * MDExceptionType. One constructor sets the type and the other sets an inner exception, and the
 * Message getter picks the prefix from the stored type.
 */
using System;

namespace Meta.Data
{
    /// <summary>
    /// 数据操作的异常
    /// </summary>
    public class MetaDataException : MException
    {
        public MetaDataException(MDExceptionType type, string msg)
        {
            this.eceptionType = type;
            this.message = msg;

        }

        public MetaDataException(string msg, Exception inner)
            : base(msg, inner)
        { 
            this.message = msg;
        
        }

        /// <summary>
        /// 获取异常信息
        /// </summary>
        public override string Message
        {

            get
            {
                // The (msg, inner) constructor leaves the type at its UnknownError default, so an
                // exception built that way also reports the UnknownError prefix. Types other than
                // these three fall back to base.Message.
                if (this.eceptionType == MDExceptionType.ExecuteDenied)
                {
                    return "执行SQL时发生错误：" + message;
                }
                else if (this.eceptionType == MDExceptionType.UnknownError)
                {
                    return "配置类型错误：" + message;
                }
                else if (this.eceptionType == MDExceptionType.DataTableNotFound)
                {
                    return "表对象不存在：" + message;
                }
                else
                {
                    return base.Message;
                }
            }
        }

        private string message;

        private MDExceptionType eceptionType = MDExceptionType.UnknownError;



    }
}

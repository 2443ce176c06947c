/*
 * SMS sending contract: an enabled flag, a timed send that returns its message by reference, and a
 * query.
 */
using System;
using System.Collections.Specialized;

namespace Meta.Contents {
	/// <summary>
	/// 短信发送接口
	/// </summary>
	public interface ISMS {
		bool Enabled { get; }
        bool Send(string content, string mbs, DateTime sendtime, NameValueCollection args, ref string message);
		string Query();
	}

}

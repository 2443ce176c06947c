using System.Collections.Generic;
namespace Meta.Contents {
	/// <summary>
	/// 用户体系帐号同步
	/// </summary>
	public interface IPassport {

        /// <summary>
        /// The return code is a string: 200 means success, 500 an error, and other codes are set by
        /// each provider.
        /// </summary>
        IConfig GetConfig { get; }

		///<summary>
		///通知提供程序<param name="action">Create | Update | Delete</param>
		/// </summary>		
		///<returns>200 成功 | 201 可能重名 |202 非法用户名| 203 非法email
		/// 204 重复email | 205 密码不安全 | 206 原密码错误 |500 错误 | (其他编码由提供程序确定)
		/// </returns>
		string Syn(string action,string username,Dictionary<string,string> args);
	}
}

/*
 * Contract for vouch objects: create one, identify it by Guid, check access, send codes.
 */
using System;
using System.Web;

namespace Meta.Contents {
	/// <summary>
	/// IVouch 的摘要说明。
	/// </summary>
	public interface IVouch {

		string CreateVouch();

		Guid VouchId { get; }

		void AccessCheck();

		void SendEmsg(VouchCode vc);
	}
}

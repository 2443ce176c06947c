/*
 * License levels: `Free` is -1, the others count up from 0.
 */
namespace Meta.Licenses
{
	/// <summary> 
	/// 证书返回状态
	/// </summary>
	public enum LicenseType
	{
		Free = -1,
		Standard = 0,
		Business = 1,
		Enterprise = 2,
		Registered = 3
	}
}

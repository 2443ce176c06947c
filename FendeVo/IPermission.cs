namespace FendeVo
{
	/// <summary>
	/// 与CMS有关的权限定义接口
	/// </summary>
	public interface IPermission
	{
		/// <summary>
		/// 权限名称
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Get-only, so callers cannot reassign the permission number through this interface.
		/// </summary>
		int PermId
		{
			get;
		}
	}
}

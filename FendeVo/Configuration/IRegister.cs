namespace FendeVo.Configuration
{
	/// <summary>
	/// 模块注册处理器
	/// </summary>
	public interface IRegister
	{
		/// <summary>
		/// Typed as object, so callers must cast to the module's concrete configuration type.
		/// </summary>
		object RegisteConfiguration{get;}
	}
}

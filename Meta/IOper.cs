namespace Meta
{
	/// <summary>
	/// A binary operation on two values; implementers define it.
	/// </summary>
	public interface IOper
	{
		
		/// <summary>
		/// 算法
		/// </summary>
		object Oper(object o1, object o2);
	}
}

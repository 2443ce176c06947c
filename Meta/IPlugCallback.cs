/*
 * Contract for objects called back with a `PlugContext`.
 */
namespace Meta
{
	public interface IPlugCallback
	{
		void Callback(PlugContext context);
	}
}

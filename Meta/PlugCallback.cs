/*
 * Delegate form of a callback that receives a `PlugContext`.
 */
namespace Meta
{
	public delegate void PlugCallback(PlugContext data);
}

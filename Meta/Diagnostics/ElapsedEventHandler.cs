/*
 * Delegate for elapsed notifications, passing the sender and an untyped value.
 */
namespace Meta.Diagnostics
{
	public delegate void ElapsedEventHandler(object sender, object value);
}

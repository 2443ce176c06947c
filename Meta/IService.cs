/*
 * Service contract: `Invoke` handles `ApiArgs`; `SharedSecret` returns a string per key.
 */
namespace Meta
{
	public interface IService
	{
		string Invoke(ApiArgs args);
		string SharedSecret(string apikey);
	}
}

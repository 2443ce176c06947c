/*
 * Contract for turning an HTTP request into a callback result string.
 */
using System.Web;

namespace Meta.Generating
{
    public interface ICallback
    {
        string GetCallbackResult(HttpRequest request);
    }
}

/*
 * Contract that supplies a content stream for a given HTTP request.
 */
using System.IO;
using System.Web;

namespace Meta.Generating
{
    public interface IPageStream
    {
        Stream GetStream(HttpRequest request);
    }
}

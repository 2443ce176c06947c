/*
 * Declares Sitemap, a class with no members, so it carries no state or behavior.
 */
using System.Web;

namespace Meta.Contents
{
    public class Sitemap
    {
    }
}

/*
 * Fixed adverts render inline; Float adverts follow page scrolling.
 */
namespace Meta.Web.Adverts
{
    public enum AdvertDisplayStyle
    {
        Float = 0,
        Fixed = 1
    }
}

/*
 * ImageOrFlash adverts render a file as an img or embed tag; Html adverts render markup.
 */
namespace Meta.Web.Adverts
{
    public enum AdvertType
    {
        ImageOrFlash = 0,
        Html = 1
    }
}

/*
 * Declares what a content item exposes for BuildContentPage, plus the DisplayStyle values that
 * channel filters compare against.
 */
namespace Meta.Portal.Channels
{
    public interface IContent
    {
        int ID { get; }
        string PageName { get; }
        string PageUrl { get; set; }
        bool IsApprove { get; }
    }

    public enum DisplayStyle
    {
        None = 0,
        Visible = 1,
        Hidden = 2
    }
}

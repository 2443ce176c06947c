/*
 * Contract for the guestbook data store that GuestbookAccess resolves once and calls for every
 * read and write.
 */
using Meta.Web.Common;


namespace Meta.Web.Guestbook
{
    public interface IGuestbookDataProvider
    {
        /// <summary>
        /// One entry point for create, update and delete, picked by action.
        /// </summary>
        int GuestbookAccess(Guestbook book, ObjectAction action);

        Guestbook GetGuestbook(int id, bool updateTotalView);

        ObjectSet GetGuestbooks(int userId, int type, int pageIndex, int pageSize);
        ObjectSet GetGuestbooks(int type, bool display, int pageIndex, int pageSize);
        void SetDisplay(int id, bool display);

        int[] GetCount();
    }
}

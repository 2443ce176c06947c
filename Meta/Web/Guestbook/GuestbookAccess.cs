/*
 * Serves guestbook data to the web controls, with a cache in front of one shared data provider.
 * The static constructor resolves the provider once, from the shared cache or else from the
 * provider manager, and Instance() returns it. Single entries are cached per request in the
 * context item bag, and paged lists in the shared cache under tags built from their arguments.
 * Writes go through Access and SetDisplay, which clear the list caches before calling the
 * provider.
 */
using System.Collections;
using System.Data.SqlClient;
using System.Configuration.Provider;
using Meta.Web.Common;
using Meta.Web.Configuration;
using Meta;

namespace Meta.Web.Guestbook
{ 
    /// <summary>
    /// Handles the configuration and creation of Dataprovider instances.
    /// </summary>
    public class GuestbookAccess
    {
        public GuestbookAccess() { }
        /// <summary>
        /// Used both as the shared cache key for the provider and as the name passed to
        /// ProviderManager.
        /// </summary>
        public static readonly string DataProviderName;


        private static IGuestbookDataProvider _defaultInstance;

        /// <summary>
        /// Runs once, before any static member is first used, so Instance() already holds the
        /// resolved provider when callers reach it.
        /// </summary>
        static GuestbookAccess()
        {
            DataProviderName = "ModuleDataProvider";
            _defaultInstance = null;
            CreateDefaultProvider();
        }

        /// <summary>
        /// Gets the default instance
        /// </summary>
        public static IGuestbookDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// Creates the default provider based on settings.
        /// </summary>
        private static void CreateDefaultProvider()
        {
            // A provider already stored in the shared cache is reused; only on a miss is a new one
            // made by the provider manager and stored.
            _defaultInstance = MCache.Get(DataProviderName) as IGuestbookDataProvider;
            if (_defaultInstance == null)
            {
                _defaultInstance = ProviderManager.Instance(DataProviderName) as IGuestbookDataProvider;
                MCache.Max(DataProviderName, _defaultInstance);
            }
        }

        /// <summary>
        /// Per-request item bag, so anything cached here lasts for one request only.
        /// </summary>
        private static IDictionary Context
        {
            get
            {
                return MContext.Current.Items;
            }
        }

        /// <summary>
        /// Clears every cached list and this book's per-request entry before the write, so reads
        /// later in the same request go back to the provider.
        /// </summary>
        public static int Access(Guestbook book, ObjectAction action)
        {
            MCache.RemoveByPattern("Guestbooks.");
            Context[string.Format("Guestbook-{0}", book.Id)] = null;
            return GuestbookAccess.Instance().GuestbookAccess(book, action);
        }

        public static Guestbook GetGuestbook(int id)
        {
            return GetGuestbook(id, false);
        }

        /// <summary>
        /// With updateTotalView true the request cache is skipped and the provider is always
        /// called, and its result replaces the cached entry.
        /// </summary>
        public static Guestbook GetGuestbook(int id, bool updateTotalView)
        {
            string tag = string.Format("Guestbook-{0}", id);
            Guestbook data = Context[tag] as Guestbook;

            if (data == null || updateTotalView)
            {
                data = GuestbookAccess.Instance().GetGuestbook(id, updateTotalView);
                Context[tag] = data;
            }

            return data;
        }


        public static ObjectSet GetGuestbooks(int userId, int type, int pageIndex, int pageSize)
        {
            // pageSize comes before pageIndex in the tag; for example userId 5, type -1, pageSize
            // 20, pageIndex 1 gives "Guestbooks-5--1-20-1".
            string tag = string.Format("Guestbooks-{0}-{1}-{2}-{3}", userId, type, pageSize, pageIndex);
            ObjectSet data = MCache.Get(tag) as ObjectSet;

            if (data == null)
            {
                data = GuestbookAccess.Instance().GetGuestbooks(
                    userId, type, pageIndex, pageSize);
                MCache.Insert(tag, data);
            }

            return data;
        }

        public static ObjectSet GetGuestbooks(int type, bool display, int pageIndex, int pageSize)
        {

            // The bool renders as True or False, so these tags differ from those of the int
            // overload with the same numbers.
            string tag = string.Format("Guestbooks-{0}-{1}-{2}-{3}", type, display, pageSize, pageIndex);
            ObjectSet data = MCache.Get(tag) as ObjectSet;

            if (data == null)
            {
                data = GuestbookAccess.Instance().GetGuestbooks(
                    type, display, pageIndex, pageSize);
                MCache.Insert(tag, data);
            }

            return data;
        }

        public static ObjectSet GetGuestbooks(int pageIndex, int pageSize)
        {
            
            // Two int literals pick the userId/type overload, so -1 for both asks for every user
            // and every type.
            return GetGuestbooks(-1, -1, pageIndex, pageSize);
        }

        public static ObjectSet GetGuestbooks(int type, int pageIndex, int pageSize)
        {
            return GetGuestbooks(-1, type, pageIndex, pageSize);
        }


        /// <summary>
        /// List caches are cleared first, as in Access; per-request single-entry caches are left as
        /// they are.
        /// </summary>
        public static void SetDisplay(int id, bool display)
        {
            MCache.RemoveByPattern("Guestbooks.");
            GuestbookAccess.Instance().SetDisplay(id, display);
        }
    }
}

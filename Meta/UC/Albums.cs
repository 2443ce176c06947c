/*
 * Reads albums through UsersDataProvider with MCache in front, and clears cached entries before
 * any write. GetAlbum caches one album under "album-{id}", and GetAlbums caches one page under
 * "albums-{group}-{user}-{page}-{size}". Access removes the single-album key, then removes list
 * entries by pattern, and only then calls the provider.
 */
using Meta.Web.Security;
using System.Collections.Generic;
using Meta.Web.Common;
using Meta.Web;
using Meta;

namespace Meta.UC
{
    public class Albums
    {
        public static int Access(Album album, ObjectAction action)
        {
            MCache.Remove("album-" + album.AlbumID);
            // The pattern is built from GroupID and UserID only, with no page index or size, so it
            // is aimed at the list keys GetAlbums writes for this group and user.
            MCache.RemoveByPattern(string.Format("albums-{0}-{1}.", album.GroupID, album.UserID));
            return UsersDataProvider.Instance().AlbumAccess(album, action);
        }
        public static Album GetAlbum(int albumID)
        {
            string key = string.Format("album-{0}", albumID);
            Album album = MCache.Get(key) as Album;

            if (album == null)
            {
                // On a miss, the provider result is cached, so later calls skip the provider until
                // Access removes the key.
                album = UsersDataProvider.Instance().GetAlbum(albumID);
                MCache.Insert(key, album);
            }
            return album;
        }
        public static ObjectSet GetAlbums(int userID, int groupID, int pageIndex, int pageSize)
        {
            string key = string.Format("albums-{0}-{1}-{2}-{3}", groupID, userID, pageIndex, pageSize);
            ObjectSet albums = MCache.Get(key) as ObjectSet;
            if (albums == null)
            {
                albums = UsersDataProvider.Instance().GetAlbums(userID, groupID, pageIndex, pageSize);
                MCache.Insert(key, albums);
            }
            return albums;
        }
    }
}

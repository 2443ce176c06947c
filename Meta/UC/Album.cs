/*
 * Holds one album record as plain get/set properties for the album, owner user, file name,
 * description and group IDs. Albums builds its cache keys from AlbumID, GroupID and UserID and
 * hands the whole object to UsersDataProvider on writes.
 */
namespace Meta.UC
{
    public class Album
    {
        private int albumid;
        private int userId;
        private string fileName;
        private string description;
        private int groupid;

        public int AlbumID
        {
            set { albumid = value; }
            get { return albumid; }
        }

        public int UserID
        {
            set { userId = value; }
            get { return userId; }
        }

        public string FileName
        {
            set { fileName = value; }
            get { return fileName; }
        }

        public string Description
        {
            set { description = value; }
            get { return description; }
        }

        public int GroupID
        {
            set { groupid = value; }
            get { return groupid; }
        }
    }
}

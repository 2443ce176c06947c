/*
 * Pairs a dictionary item id with count, view, review and poll totals. A string indexer reads
 * members of that item by name.
 */
using Meta.Data;
using Meta.Diagnostics;
using Meta.Tasking;

namespace Meta.Contents
{
	public class Sort
	{
		private int id;
		private int count;
		private int view;
		private int review;
		private int poll;
        private string sortby;

        public int Id
        {
            set { id = value; }
            get { return id; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public int View
        {
            get { return view; }
            set { view = value; }
        }

        public int Review
        {
            get { return review; }
            set { review = value; }
        }

        public int Poll
        {
            get { return poll; }
            set { poll = value; }
        }

        public string OwnerType
        {
            set
            {
                sortby = value;
            }
        }

        private object owner;

        /// <summary>
        /// Reads a named member of the owner through ObjectAgent and returns its text. A missing
        /// owner or a null member value both give an empty string.
        /// </summary>
        public string this[string name]
        {
            get
            {
                if (Owner != null)
                {
                    ObjectAgent reflect = new ObjectAgent(Owner);
                    object value = reflect[name];
                    if (value != null)
                    { return value.ToString(); }

                    return "";
                }

                return "";
            }
        }

        public object Owner
        {
            get
            {
                // The owner is fetched from Dictionarys by id once and kept. A null result is
                // fetched again on the next access. A later change to Id does not replace an owner
                // already loaded.
                if (owner == null)
                {
                    owner = GetOwner();
                }

                return owner;
            }
        }

        private object GetOwner()
        {
            return Dictionarys.GetDDItem(id);
        }
	}
}

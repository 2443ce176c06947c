/*
 * Data entity for a group with entity code "group". It holds the group id, the owning user id, a
 * name, a description and a GroupType; each property maps straight to its private field.
 */
using System.Web;
using Meta;
using Meta.Data;
using Meta.Passport;

namespace Meta.Member
{
	public class Group : BaseObject 
	{
		#region Table Schema

		public static string EntityCode="group";

		private int groupID;
        private int userID;
		private string name;
        private string description;
		private GroupType type;

        public int UserId
        {
            get { return userID; }
            set { userID = value; }
        }

	    

		public int GroupId
		{
			get { return groupID; }
			set { groupID = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public GroupType GroupType
		{
			get { return type; }
			set { type = value; }
		}
		#endregion
	}
}

/*
 * Holds the member types loaded from "member.config" and edits that list in memory. GetConfig
 * returns the instance from ConfigManager, and AddType, Get, Remove and GetEntity then work on
 * UserTypes. GetEntity maps a type to its Entity through the type's EntityCode. Nothing here
 * writes changes back to the file.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Security.Cryptography;
using Meta;
using Meta.Passport;
using Meta.Data;
using Meta.Contents;
using Meta.Diagnostics;
using Meta.Web;
using
 Meta.Web.UI;
using System.Xml.Serialization;

namespace Meta.Member
{
    [Serializable]
    [XmlRoot("member")]
    public class MCConfig : IConfig
    {
        List<UserType> usertypes; 

        [XmlArray("UserTypes")]
        public List<UserType> UserTypes
        {
            set { usertypes = value; }
            get
            {

                return usertypes;
            }
        }

        public static MCConfig GetConfig()
        {
            string file = "member.config";

            return ConfigManager.GetConfig(file, typeof(MCConfig)) as MCConfig;
        }

        public bool AddType(string name, string code, int userGroup)
        {
            // Shorthand that uses root path "~/space/" with review turned off.
            return AddType( name,  code,  userGroup, "~/space/",false);
        }


        public bool AddType(string name, string code, int userGroup,string rootPath,bool review)
        {
            // A null or empty name or code adds nothing and returns false; duplicate names or
            // codes are accepted.
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(code))
            {
                UserType ut = new UserType();
                // The new id is one above the current maximum: ids 1, 2 and 5 give 6, and an empty
                // list gives 1.
                ut.Id = GetMaxId();
                ut.Name = name;
                ut.EntityCode = code;
                ut.Review = review;
                ut.UserGroup = userGroup;
                ut.RootPath = rootPath;

                UserTypes.Add(ut);

                return true;
            }

            return false;
        }

        public UserType Get(int id)
        {
            // Negative ids are treated as 0, so Get(-3) returns the type with id 0 if there is
            // one; no match gives null.
            if (id < 0)
                id = 0;

            foreach (UserType ut in UserTypes)
            {
                if (ut.Id == id)
                    return ut;
            }
            return null;
        }

        public Entity GetEntity(int id)
        {
            UserType ut = this.Get(id);

            if (ut != null)
            {
                return EntityConfig.GetConfig().FindNode(ut.EntityCode) as Entity;
            }

            return null;
        }

        public bool Remove(int id)
        {
            UserType ut = null;

            // Only the first type with the id is removed; the loop breaks before Remove, so the
            // list is not changed while it is being enumerated.
            foreach (UserType type in UserTypes)
            {
                if (type.Id == id)
                {
                    ut = type;
                    break;
                }
            }

            if (ut != null)
            {
                UserTypes.Remove(ut);

                return true;
            }

            return false;
        }

        int GetMaxId()
        {
            int maxid = 0;
            foreach (UserType ut in UserTypes)
            {
                if (ut.Id > maxid)
                    maxid = ut.Id;
            }

            return maxid + 1;
        }

        #region IConfig 成员

        public string GetConfigfile()
        {
            return "member.config";
        }

        #endregion
    }
}

/*
 * Models named operations and the permission sets built from them. Operate is an id, name and
 * comment record that serializes to XML attributes. PermissionSet keeps allowed ids as strings
 * parsed from a '|'-delimited text, lets callers grant, revoke, merge and query them, and writes
 * them back out in the same format. The two interfaces let a permission type list its operations
 * and let a plugin expose its permission id, name and type.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Meta.Passport
{  
    [Serializable]
    public class Operate
    {
        private int id;
        private string name;
        private string comment;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor so it can create the object
        /// before it sets the attributes.
        /// </summary>
        public Operate()
        { }

        public Operate(int i, string s, string c)
        {
            this.id = i;
            this.name = s;
            this.comment = c;
        }

        /// <summary>
        /// Each property maps to an XML attribute, so an Operate serializes as one element carrying
        /// Id, Name and Comment.
        /// </summary>
        [XmlAttribute("Id")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [XmlAttribute("Comment")]
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
    }

    public class PermissionSet
    {
        /// <summary>
        /// Set and Merge skip entries that are already present, but the constructor keeps any
        /// duplicates found in the input text.
        /// </summary>
        List<string> allows;

        public PermissionSet(string str)
        {
            allows = ToArray(str);
        }


        /// <summary>
        /// Splits on '|' and drops empty pieces, so "3||5|" yields ["3","5"].
        /// </summary>
        private List<string> ToArray(string q)
        {
            string[] a = q.Split('|');
            List<string> b = new List<string>();
            foreach (var s in a)
            {
                if (!string.IsNullOrEmpty(s))
                {
                    b.Add(s);
                }
            }
            return b;
        }

        /// <summary>
        /// Adds the id only when it is absent and removes it only when it is present, so repeated
        /// calls leave the list unchanged.
        /// </summary>
        public void Set(int id, bool allow)
        {
            bool s = InAllow(id.ToString());
            if (allow && !s)
            {
                allows.Add(id.ToString());
            }
            else if (!allow)
            {
                if (s)
                {
                    allows.Remove(id.ToString());
                }
            }
        }

        public void Merge(string s)
        {
            List<string> a = ToArray(s);
            foreach (var v in a)
            {
                if (!InAllow(v))
                {
                    allows.Add(v);
                }
            }
        }

        public bool HasAllow()
        {
            return allows.Count > 0;
        }

        public bool Get(int id)
        {
            return InAllow(id.ToString());
        }

        /// <summary>
        /// Compares after ToLower, so "A" and "a" match; ids added through Set are digits, so case
        /// only matters for parsed entries.
        /// </summary>
        private bool InAllow(string s)
        {
            foreach (string a in allows)
            {
                if (a.ToLower() == s.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reverses the parsing: ["3","5"] becomes "3|5", and an empty set gives an empty string.
        /// </summary>
        public string AllowString()
        {
            return string.Join("|", allows.ToArray());
        }
    }

    public interface IPermissionType
    {
        List<Operate> GetOperates();
    }
    public interface IPluginType
    {
        int PermissionId { get; }
        string PermissionName { get; }
        IPermissionType PermissionType { get; }
    }




}

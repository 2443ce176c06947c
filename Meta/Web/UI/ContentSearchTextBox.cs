/*
 * Text box with a search list of contents of one content type, keyed by content guid and showing
 * the subject. GetDataSource lists matches for the typed text, and TextByValue turns a stored guid
 * back into its subject.
 */
using System;
using System.Collections.Generic;
using Meta.Controls;
using Meta.Contents;
using Meta.Data;
using System.Collections;

namespace Meta.Web.UI
{
    public class ContentSearchTextBox : BaseTextListBox
    {
        public string ContentType
        {
            get
            {
                // When no type was set, "art" is used; the value set here is kept in view state
                // between postbacks.
                Object o = ViewState["ContentType"];
                if (o != null)
                {
                    return ( string )o;
                }
                return "art";
            }
            set
            {
                ViewState["ContentType"] = value;
            }
        }

        protected override Hashtable GetDataSource(string arg)
        {
            Hashtable htb = new Hashtable();
            // The typed text is the keyword; the results are approved contents, page 1 with up to
            // 100 rows, and -1 is passed for the other two filters.
            ObjectSet ods = Accessor.GetContents(ContentType, -1, -1, ApproveState.Approved, arg, 1, 100, new SortOrder());
            if (ods != null)
            {
                foreach (Content c in ods.List)
                {
                    // Keys are content guids; Hashtable.Add throws if the same id appears twice.
                    htb.Add(c.ContentId, c.Subject);
                }
            }
            return htb;
        }

        protected override string TextByValue(string value)
        {
            // A value that is not a guid leaves Guid.Empty, which is still looked up; a missing
            // content gives an empty string.
            Guid g = Guid.Empty;
            try
            {
                g = new Guid(value);
            }
            catch
            {
            }
            Content c = Accessor.GetContent(ContentType, g);
            if (c != null)
            {
                return c.Subject;
            }
            return "";
        }
    }
}

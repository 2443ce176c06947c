/*
 * Holds two child-list types and one item type for these controls. TabControlCollection filters
 * what its owner may contain: TabPage children are added, LiteralControl children are silently
 * dropped and any other control raises an exception. ImageItem keeps two URL strings in ViewState
 * and reads an unset one as an empty string. ImageItemCollection gives typed add, insert, search
 * and index access over the inherited List, and both adding methods skip an item that is already
 * present.
 */
using System;
using System.ComponentModel;
using System.Web.UI;

namespace Meta.Controls
{
    #region TabControlCollection
    /// <summary>
    /// Used as a control's child collection so that literal text between tags is dropped instead of
    /// rejected.
    /// </summary>
    internal class TabControlCollection : ControlCollection
    {
        public TabControlCollection(Control owner) : base(owner)
        {
        }

        public override void Add(Control child)
        {
            // TabPage is tested first, so only controls that are neither TabPage nor
            // LiteralControl reach the throw, and its message names that control's type.
            if (child is TabPage)
            {
                base.Add(child);
            }
            else if (!(child is LiteralControl))
            {
                throw new InvalidOperationException(String.Format("TabControl can only contain controls of type TabPage. You tried to add a control of type '{0}'", child.GetType().FullName));
            }
        }

        /// <summary>
        /// Same filter as Add, so a dropped LiteralControl is never inserted and leaves the
        /// existing indexes unchanged.
        /// </summary>
        public override void AddAt(int index, Control child)
        {
            if (child is TabPage)
            {
                base.AddAt(index, child);
            }
            else if (!(child is LiteralControl))
            {
                throw new InvalidOperationException(String.Format("TabControl can only contain controls of type TabPage. You tried to add a control of type '{0}'", child.GetType().FullName));
            }
        }
    }
    #endregion TabControlCollection




    #region ImageItem
    [ToolboxItem(false)]
    public class ImageItem : BaseItem
    {
        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string NavigateUrl
        {
            get
            {
                // An unset key reads as null, and the getter turns that into an empty string to
                // match DefaultValue("").
                object o = ViewState["NavigateUrl"];
                if (o != null)
                {
                    return (string)o;
                }
                return string.Empty;
            }
            set
            {
                ViewState["NavigateUrl"] = value;
            }
        }

        [Category("Appearance")]
        [DefaultValue("")]
        [PersistenceMode(PersistenceMode.Attribute)]
        public string ImageUrl
        {
            get
            {
                object o = ViewState["ImageUrl"];
                if (o != null)
                {
                    return (string)o;
                }
                return string.Empty;
            }
            set
            {
                ViewState["ImageUrl"] = value;
            }
        }

    }
    #endregion


    #region ImageItemCollection
    public class ImageItemCollection : BaseItemCollection
    {
        public void Add(ImageItem item)
        {
            // Contains goes through List.Contains, so adding an item already in the list leaves a
            // single entry.
            if (!this.Contains(item))
            {
                this.List.Add(item);
            }
        }

        public void AddAt(int index, ImageItem item)
        {
            // Like Add, an item already present is neither inserted nor moved to the new index.
            if (!this.Contains(item))
            {
                this.List.Insert(index, item);
            }
        }

        public bool Contains(ImageItem item)
        {
            return this.List.Contains(item);
        }

        public int IndexOf(ImageItem item)
        {
            return this.List.IndexOf(item);
        }

        public void Remove(ImageItem item)
        {
            this.List.Remove(item);
        }

        public new ImageItem this[int index]
        {
            get
            {
                return (ImageItem)List[index];
            }
        }
    }
    #endregion ImageItemCollection
}

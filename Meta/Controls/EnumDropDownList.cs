/*
 * A drop-down list that fills itself from the enum named by EnumType, loaded from AssemblyFile
 * when that is set. Each member becomes an item whose value is its number. Its text is the member
 * name, or, with ResourceReplace on, a resource looked up by "EnumName.Member". Binding runs in
 * OnInit on each request.
 */
using System;
using System.Text;
using System.Reflection;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Web.UI;
using System.Drawing;
using System.Security.Permissions;

namespace Meta.Controls
{
    [ToolboxBitmap(typeof(EnumDropDownList), @"Resource.Control.bmp")]
    [ToolboxData("<{0}:EnumDropDownList runat=server></{0}:EnumDropDownList>")]
    public class EnumDropDownList : DropDownList
    {
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]
        public string EnumType
        {
            get
            {
                object o = ViewState["EnumType"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["EnumType"] = value;
            }
        }
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]        
        public string AssemblyFile
        {
            get
            {
                object o = ViewState["AssemblyFile"];
                if (o != null)
                    return (string)o;
                else return "";
            }
            set
            {
                this.ViewState["AssemblyFile"] = value;
            }
        }
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue(false)]        
        public bool ResourceReplace
        {
            get
            {
                // Defaults to true, so names are looked up as resources unless this is turned off.
                object o = ViewState["ResourceReplace"];
                if (o != null)
                    return (bool)o;
                else return true;
            }
            set
            {
                this.ViewState["ResourceReplace"] = value;
            }
        }
        /// <summary>
        /// Binds on every request while the control is initialised, before the editor that holds it sets
        /// its value and before ViewState is tracked (so the items are not kept in ViewState).
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.DataBind();
        }
        public override void DataBind()
        {

            Type t = GetEnumType();
            if (t == null) return;
            Array arry = Enum.GetValues(t);
            // Each value is unboxed as int, so the enum's underlying type must be int. Items are
            // appended without clearing, so a second DataBind call adds every entry again.
            foreach (int a in arry)
            {
                string n = Enum.GetName(t, a);
                if(ResourceReplace)
                n = t.Name + "." + n;
                ListItem item = new ListItem(n,a.ToString());
                InaserItem(item);
            }

        }

        protected virtual Type GetEnumType()
        {
            if (string.IsNullOrEmpty(this.EnumType)) return null;
            Type t;
            if (string.IsNullOrEmpty(this.AssemblyFile))
            {
                // Without an assembly-qualified name, Type.GetType only finds types in the calling
                // assembly or mscorlib. An unknown name gives null and leaves the list empty.
                t = Type.GetType(this.EnumType);
            }
            else
            {
                // AssemblyFile is a path for Assembly.LoadFrom, and EnumType must then be the full
                // type name inside that assembly.
                Assembly ass = Assembly.LoadFrom(this.AssemblyFile);
                t = ass.GetType(this.EnumType);
            }

            return t;
        }

        protected virtual void InaserItem(ListItem item)
        {
            if (ResourceReplace)
                item.Text = ResourceLoader.GetString(item.Text);
            this.Items.Add(item);
        }



    }
}

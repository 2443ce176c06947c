/*
 * An attribute with three read-only settings fixed when it is applied: whether to show, a caption
 * and an enumeration type code, e.g. [View(true, "Name", "")].
 */
using System;


namespace Meta.Web.Common
{
    public class ViewAttribute : Attribute
    {

        string enumType;
        string caption;
        bool show;


        public ViewAttribute(bool v, string cpt,string type)
        {
            this.caption = cpt;
            this.show = v;
            this.enumType = type;
        }
        public string Caption
        {
            get { return caption; }
        }
        public string EnumType
        {
            get { return enumType; }
        }

        public bool Show
        {
            get
            {
                return show;
            }

        }
    }


}

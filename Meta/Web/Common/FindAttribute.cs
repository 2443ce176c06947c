/*
 * An attribute carrying one read-only flag, Show, fixed when it is applied, e.g. [Find(true)].
 */
using System;


namespace Meta.Web.Common
{
    public class FindAttribute : Attribute
    {

        private bool show;


        public FindAttribute(bool s)
        {          
            show=s;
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

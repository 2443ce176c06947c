/*
 * Attribute that tags a member with the input box type and the enum type id to use when editing
 * it; the one-argument constructor defaults the box to a drop-down list.
 */
using System;

namespace Meta.Web.Common
{
    public class DesginAttribute : Attribute
    {
        private InputBoxType _proType;
        private int _enumType;

        public DesginAttribute(int enumType)
        {
            _proType = InputBoxType.DropDownList;
            _enumType = enumType;
        }

        public DesginAttribute(InputBoxType proType, int enumType)
        {
            _proType = proType;
            _enumType = enumType;
        }

        public InputBoxType InputType
        {
            get { return _proType; }
        }
        public int EnumType
        {
            get { return _enumType; }
        }
    }

}

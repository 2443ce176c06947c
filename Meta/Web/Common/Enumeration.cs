/*
 * Shared enums for sorting, error kinds, input widgets, save actions and approval state.
 */
using System;
using System.Collections.Generic;

namespace Meta.Web.Common
{
    public enum SortOrderType
    {
        Ascending,
        Descending
    }

    /// <summary>
    /// Each value is a distinct bit, so options combine: CreatedDateDesc | SortOrder is 18.
    /// </summary>
    [Flags]
    public enum SortOrderFlags : short
    {
        None = 0,
        CreatedDate = 1,
        CreatedDateDesc = 2,
        TotalView = 4,
        TotalViewDesc = 8,
        SortOrder = 16,
    }

    public enum ExceptionType
    {
        None = 0,
        Data_NotFound = 1,
        Data_Duplicate = 2,
    }


    public enum InputType
    {
        TextBox,
        List,
        CheckBox,
        CheckBoxList,
        Image
    }

    public enum InputBoxType
    {
        CheckBoxList,
        DropDownList,
        LinkageList,
    }

    public enum ObjectAction
    {
        Create = 0,
        Update = 1,
        Delete = 2
    }

    public enum ApproveState
    {
        /// <summary>
        /// None is -1 and lies outside the three radio choices, while Allow and Deny take 1 and 2
        /// implicitly.
        /// </summary>
        None=-1,
        NotSet = 0,
        Allow,
        Deny,        
    }
}

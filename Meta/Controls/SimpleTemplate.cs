/*
 * Template in which every instantiation adds one new control of the stored type, with the stored
 * ID, to the container.
 */
using System;
using System.Web.UI;

namespace Meta.Controls
{
    /// <summary>
    /// 只含一个控件的模板, 如 GridView 模板列中 id 为 "check" 的 CheckBox
    /// </summary>
    public class SimpleTemplate : ITemplate
    {
        private readonly Type controlType;
        private readonly string id;

        public SimpleTemplate(Type controlType, string id)
        {
            this.controlType = controlType;
            this.id = id;
        }

        public void InstantiateIn(Control container)
        {
            // The type must be a Control with a public parameterless constructor.
            Control control = (Control)Activator.CreateInstance(controlType);
            control.ID = id;
            container.Controls.Add(control);
        }
    }
}

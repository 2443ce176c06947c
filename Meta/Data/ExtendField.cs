/*
 * Configuration of an extended input field: it records the field's name, its data type and the
 * control type, parameters and style used to edit it. CreateInputInstance turns InputType and
 * InputParam into a web control whose ID is FieldName.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Data
{
    /// <summary>
    /// 扩展字段的通用配置
    /// </summary>
	[Serializable]
    public class ExtendField
    {
        
        private int extendId;

       
        /// <summary>
        /// 获取或设置db_ExtendId
        /// </summary>
        public int ExtendId
        {
            get { return this.extendId; }
            set { this.extendId = value; }
        }

        private int dataType;
        public int DataType
        {
            get { return this.dataType; }
            set { this.dataType = value; }
        }


        private string fieldName;
        /// <summary>
        /// 获取或设置db_FieldName
        /// </summary>
        public string FieldName
        {
            get { return this.fieldName; }
            set { this.fieldName = value; }
        }


        private string extendName;
        public string ExtendName
        {
            get { return this.extendName; }
            set { this.extendName = value; }
        }

        private string inputtype;
        public string InputType
        {
            get { return inputtype; }
            set { inputtype = value; }
        }


        private string inputparam;
        /// <summary>
        /// 获取或设置db_Inputparam
        /// </summary>
        public string InputParam
        {
            get { return this.inputparam; }
            set { this.inputparam = value; }
        }

         private string inputStyle;
        /// <summary>
        /// 获取或设置db_InputStyle
        /// </summary>
        public string InputStyle
        {
            get { return this.inputStyle; }
            set { this.inputStyle = value; }
        }
        /// <summary>
        /// 创建输入实例
        /// </summary>
        /// <returns></returns>
        public Control CreateInputInstance()
        {
            // Type.GetType returns null when the name can't be resolved, and for a name without an
            // assembly qualifier it searches only the calling assembly and mscorlib; the method
            // then returns null.
            Type t = Type.GetType(this.InputType);
            Control c = null;
            if (t != null)
            {
                // The type needs a public parameterless constructor, and a type that isn't a
                // Control gives null through the as cast.
                c = Activator.CreateInstance(t) as Control;
                
                if (c != null)
                {
                    c.ID = FieldName;
                    if (!string.IsNullOrEmpty(InputParam))
                    {
                        // The InputParam text is handed to ObjectAgent.SetValues for the new
                        // control; a null or empty InputParam leaves the control with its
                        // defaults.
                        ObjectAgent ob = new ObjectAgent(c);
                        ob.SetValues(InputParam);
                    }
                }
            }
            // null here means the type could not be resolved or created, or was not a Control.
            return c;
        }

    }

}

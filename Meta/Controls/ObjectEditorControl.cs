/*
 * Edits an object by reflection, matching each public property to the skin control whose ID has
 * the same name. AttachChildControls builds the object with CreateObject on every request, fills
 * the controls only on the first request, and wires the ok and cancel buttons. On ok, SaveData
 * converts each control value to the property type, writes it and calls Update, then Redirect goes
 * to RedirectUrl; cancel only redirects. LoadData and SaveData check the control's interfaces in
 * the same order: IValue, then ICheckBoxControl, then ITextControl.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Controls
{
    /// <summary>
    /// 对象编辑控件: CreateObject 给出要编辑的对象, 皮肤中与对象属性同名的控件显示其值;
    /// 按下皮肤中的 "ok" 按钮时把控件的值写回对象并调用 Update, 然后转到 RedirectUrl;
    /// "cancel" 按钮直接转到 RedirectUrl
    /// </summary>
    public abstract class ObjectEditorControl : BaseTemplateControl
    {
        /// <summary>
        /// Not kept in view state; it holds whatever CreateObject returned in this request, so a
        /// postback writes onto a freshly created object.
        /// </summary>
        private object dataSource;

        public string RedirectUrl
        {
            get
            {
                object o = ViewState["RedirectUrl"];
                return o == null ? string.Empty : (string)o;
            }
            set
            {
                ViewState["RedirectUrl"] = value;
            }
        }

        /// <summary>
        /// 正在编辑的对象
        /// </summary>
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; }
        }

        /// <summary>
        /// 给出要编辑的对象 (新建或从库中读出); 每次请求都调用, 回发时控件的值再写到它上面
        /// </summary>
        protected abstract object CreateObject();

        /// <summary>
        /// 保存已填好值的对象
        /// </summary>
        protected virtual void Update(object data)
        {
        }

        protected override void AttachChildControls()
        {
            dataSource = CreateObject();
            // With no object, nothing is loaded and neither button gets a handler.
            if (dataSource == null) return;
            // Loading only on the first request keeps posted input from being overwritten before
            // SaveData reads it.
            if (!Page.IsPostBack)
            {
                LoadData();
            }
            IButtonControl ok = FindControl("ok") as IButtonControl;
            if (ok != null)
            {
                ok.Click += new EventHandler(AcceptCommand);
            }
            IButtonControl cancel = FindControl("cancel") as IButtonControl;
            if (cancel != null)
            {
                cancel.Click += new EventHandler(CancelCommand);
            }
        }

        private void AcceptCommand(object sender, EventArgs e)
        {
            SaveData();
            Redirect();
        }

        private void CancelCommand(object sender, EventArgs e)
        {
            Redirect();
        }

        private void Redirect()
        {
            // An empty RedirectUrl leaves the user on the page after ok or cancel.
            if (!string.IsNullOrEmpty(RedirectUrl))
            {
                Page.Response.Redirect(RedirectUrl);
            }
        }

        /// <summary>
        /// 对象的属性值显示到同名控件
        /// </summary>
        protected virtual void LoadData()
        {
            foreach (PropertyInfo p in dataSource.GetType().GetProperties())
            {
                Control c = FindControl(p.Name);
                // Write-only and indexed properties are skipped, as is any property with no
                // matching control.
                if (c == null || !p.CanRead || p.GetIndexParameters().Length > 0) continue;
                object value = p.GetValue(dataSource, null);
                // 枚举以其整数值显示, 与 EnumDropDownList 等列表的项值一致
                if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
                try
                {
                    // IValue is checked first, so a control that implements both IValue and
                    // ITextControl gets the raw value, not its string.
                    if (c is IValue)
                        ((IValue)c).Value = value;
                    else if (c is ICheckBoxControl)
                        ((ICheckBoxControl)c).Checked = Convert.ToBoolean(value);
                    else if (c is ITextControl)
                        ((ITextControl)c).Text = value == null ? "" : value.ToString();
                }
                catch (Exception)
                {
                    // 控件不接受的值 (如列表中没有的项) 不显示
                }
            }
        }

        /// <summary>
        /// 同名控件的值写回对象的属性, 再调用 Update
        /// </summary>
        protected virtual void SaveData()
        {
            foreach (PropertyInfo p in dataSource.GetType().GetProperties())
            {
                Control c = FindControl(p.Name);
                if (c == null || !p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                object value;
                if (c is IValue)
                    value = ((IValue)c).Value;
                else if (c is ICheckBoxControl)
                    value = ((ICheckBoxControl)c).Checked;
                else if (c is ITextControl)
                    value = ((ITextControl)c).Text;
                else
                    continue;
                try
                {
                    // For example, Text "42" bound to an int property becomes 42 through
                    // Convert.ChangeType.
                    p.SetValue(dataSource, ChangeType(value, p.PropertyType), null);
                }
                catch (Exception)
                {
                    // 转换不了的值不写入, 属性保持原值
                }
            }
            // Update runs even when some properties could not be converted.
            Update(dataSource);
        }

        private static object ChangeType(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum)
                return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
            if (type == typeof(Guid))
                return new Guid(value.ToString());
            return Convert.ChangeType(value, type);
        }
    }
}

/*
 * Drop-down of integers from MinValue to MaxValue in steps of Step. The numbers follow a "none"
 * item whose value is -1. The list is built on the first load, and Value parses the selection as
 * an int.
 */
using System;
using System.Web.UI.WebControls;
using Meta.Web.Controls;
using Meta.Controls;
using Meta.Web;
using Meta;

namespace FendeVo.Controls
{
	/// <summary>
	/// Summary description for NumberDropDownList.
	/// </summary>
	public class NumberDropDownList:DropDownList,IValue
	{
	    public void SetParam(object o) { }
		/// <summary>
		/// 下拉框的最小值
		/// </summary>
		public int MinValue
		{
			get{
				object v = ViewState["MinValue"];
				if(v!=null)
					return (int)v;
				return 0;
			}
			set{
				// Negative minimums are clamped to 0 when set.
				int tmpInt = value<0 ? 0:value;
				ViewState["MinValue"]=tmpInt;
			}
		}

		/// <summary>
		/// 下拉框的最大值
		/// </summary>
		public int MaxValue
		{
			get{
				object v = ViewState["MaxValue"];
				if(v!=null)
					return (int)v;
				// With the default range 0 to 9 and step 1, the list holds ten numbers plus the
				// none item.
				return 9;
			}
			set{
				ViewState["MaxValue"]=value;
			}
		}

		/// <summary>
		/// 下拉框的步进值
		/// </summary>
		public int Step
		{
			get{
				object v = ViewState["Step"];
				if(v!=null)
					return (int)v;
				return 1;
			}
			set{
				ViewState["Step"]=value;
			}
		}

		/// <summary>
		/// 无值时显示的文字
		/// </summary>
		public string NoneText
		{
			get{
				object v = ViewState["NoneText"];
				if(v!=null)
					return (string)v;
				return "";
			}
			set{
				ViewState["NoneText"]=value;
			}

		}

        public string ResourceNoneName
        {
            get
            {
                object v = ViewState["ResourceNoneName"];
                if (v != null)
                    return (string)v;
                // Because this defaults to "selectnone", the resource text normally replaces
                // NoneText. Set it to an empty string to show NoneText instead.
                return "selectnone";
            }
            set
            {
                ViewState["ResourceNoneName"] = value;
            }

        }

        protected override void OnLoad(EventArgs e)
		{
			// Items are built before base.OnLoad and only on the first request. Postbacks rely on
			// view state to restore them.
			if(!Page.IsPostBack)
			{
				ListItem item = new ListItem();
				item.Text = NoneText;
				item.Value="-1";

                if (!string.IsNullOrEmpty(ResourceNoneName))
                {
                    item.Text = MContext.GetString(ResourceNoneName);
                }
                this.Items.Add(item);

				// Example: MinValue 1, MaxValue 10, Step 3 adds 1, 4, 7 and 10 after the -1 item.
				for(int i=MinValue;i <=MaxValue;i+=Step)
				{
					this.Items.Add( new ListItem(i.ToString(),i.ToString()));
				}

			}
			base.OnLoad (e);
		}

		#region IValue 成员

		public object Value
		{
			get
			{
				// Returns -1 when the none item is selected.
				return int.Parse(this.SelectedValue);
			}
			set
			{
				this.SelectedValue = value.ToString();
			}
		}

		#endregion

		#region IValue 成员

		public System.Web.UI.Control GetControl()
		{
			return this;
		}

		#endregion
	}
}

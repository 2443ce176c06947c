/*
 * Builds an editing form from an object's public properties, with one table row per property that
 * holds its name as a label and a text box for its value. On each load the rows are rebuilt, and
 * the buttons named in the four button properties are wired to handlers. Accept copies the box
 * texts back into the object and hands it to Update, and accept, cancel and delete then redirect
 * when RedirectUrl is set.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Meta.Controls
{
	[ToolboxItem(false)]
	public class TextEditorControl : Table
	{
		/// <summary>
		/// This field is not kept in view state, so it is null again on each request until
		/// DataSource is set or CreateObject supplies it.
		/// </summary>
		private object _object;
		/// <summary>
		/// Holds a comma-separated list of button IDs, such as 'btnSave,btnOk', and each ID is
		/// wired to AcceptCommand.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		public string AcceptButton
		{
			get
			{
				object value = this.ViewState["AcceptButton"];
				if (value != null)
				{
					return (String)value;
				}
				return String.Empty;
			}
			set
			{
				this.ViewState["AcceptButton"] = value;
			}
		}

		[Category("Appearance")]
		[DefaultValue("")]
		public string CancelButton
		{
			get
			{
				object value = this.ViewState["CancelButton"];
				if (value != null)
				{
					return (String)value;
				}
				return String.Empty;
			}
			set
			{
				this.ViewState["CancelButton"] = value;
			}
		}

		[Category("Appearance")]
		[DefaultValue("")]
		public string ResetButton
		{
			get
			{
				object value = this.ViewState["ResetButton"];
				if (value != null)
				{
					return (String)value;
				}
				return String.Empty;
			}
			set
			{
				this.ViewState["ResetButton"] = value;
			}
		}

		[Category("Appearance")]
		[DefaultValue("")]
		public string DeleteButton
		{
			get
			{
				object value = this.ViewState["DeleteButton"];
				if (value != null)
				{
					return (String)value;
				}
				return String.Empty;
			}
			set
			{
				this.ViewState["DeleteButton"] = value;
			}
		}

		[Category("Appearance")]
		[DefaultValue("")]
		public string RedirectUrl
		{
			get
			{
				object value = this.ViewState["RedirectUrl"];
				if (value != null)
				{
					return (String)value;
				}
				return String.Empty;
			}
			set
			{
				this.ViewState["RedirectUrl"] = value;
			}
		}

		/// <summary>
		/// Subclasses override this to build the object when none was assigned; the base returns
		/// the field, which is null at that point.
		/// </summary>
		protected virtual object CreateObject()
		{
			return _object;
		}
		public virtual object DataSource
		{
			get
			{
				if (_object == null) _object = CreateObject();
				return _object;
			}
			set
			{
				_object = value;
			}
		}
		/// <summary>
		/// Rows and click handlers are attached during load, before postback events fire, so posted
		/// texts reach the rebuilt boxes and clicks reach the handlers.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AttachChildControls();
		}

		protected void AttachChildControls()
		{
			if (DataSource == null) return;
			LoadData();
			if (AcceptButton.Length > 0)
			{
				foreach (string s in AcceptButton.Split(','))
				{
					// IDs are searched through the parent control; an ID that matches nothing, or
					// a control that is not a Button, is skipped without error.
					Button b = Parent.FindControl(s) as Button;
					
					if (b != null)
					{
						b.Click += new EventHandler(AcceptCommand);
					}
				}
			}
			if (CancelButton.Length > 0)
			{
				foreach (string s in CancelButton.Split(','))
				{
					Button b = Parent.FindControl(s) as Button;
					if (b != null)
					{
						b.Click += new EventHandler(CancelCommand);
					}
				}
			}
			if (ResetButton.Length > 0)
			{
				foreach (string s in ResetButton.Split(','))
				{
					Button b = Parent.FindControl(s) as Button;
					if (b != null)
					{
						b.Click += new EventHandler(ResetCommand);
					}
				}
			}
			if (DeleteButton.Length > 0)
			{
				foreach (string s in DeleteButton.Split(','))
				{
					Button b = Parent.FindControl(s) as Button;
					if (b != null)
					{
						b.Click += new EventHandler(DeleteCommand);
					}
				}
			}
		}

		private string GetRedirectUrl()
		{
			if (String.IsNullOrEmpty(RedirectUrl)) return "";
			if (RedirectUrl.ToLower().IndexOf("http://") == -1)
			{
				return ResolveUrl(RedirectUrl);
			}
			else
			{
				return RedirectUrl;
			}
		}

		protected virtual void AcceptCommand(object sender, EventArgs e)
		{
			// Saving runs first because Redirect ends the response, so nothing placed after it
			// would run.
			SaveData();
			if (!String.IsNullOrEmpty(RedirectUrl))
			{
				
				Context.Response.Redirect(GetRedirectUrl());
			}
		}

		protected virtual void CancelCommand(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(RedirectUrl))
			{
				Context.Response.Redirect(GetRedirectUrl());
			}
		}

		protected virtual void ResetCommand(object sender, EventArgs e)
		{
			// Puts the object's values back into the boxes that were built on load.
			object o = DataSource;
			foreach (PropertyInfo p in o.GetType().GetProperties())
			{
				TextBox box = FindControl(p.Name) as TextBox;
				if (box != null)
				{
					object value = p.GetValue(o, null);
					box.Text = value != null ? value.ToString() : "";
				}
			}
		}

		protected virtual void DeleteCommand(object sender, EventArgs e)
		{
			if (!String.IsNullOrEmpty(RedirectUrl))
			{
				Context.Response.Redirect(GetRedirectUrl());
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			Style.Add("width", "100%");
			base.AddAttributesToRender(writer);
		}

		protected virtual void LoadData()
		{
			object o = DataSource;
			Type t = o.GetType();
			PropertyInfo[] props = t.GetProperties();
			// On a postback the boxes are not filled from the object, so the texts the user posted
			// are kept instead of the stored values.
			bool postback = Page.IsPostBack;
			foreach (PropertyInfo p in props)
			{
				TableRow r = new TableRow();

				TableCell labelCell = new TableCell();
				labelCell.Text = p.Name;
				labelCell.Width = 120;
				r.Cells.Add(labelCell);

				TableCell valueCell = new TableCell();
				TextBox box = new TextBox();
				box.Style.Add("width", "90%");
				// ResetCommand and SaveData find each box again by this ID, so it must equal the
				// property name.
				box.ID = p.Name;
				if (!postback)
				{
					object value = p.GetValue(o, null);
					box.Text = value != null ? value.ToString() : "";
				}
				valueCell.Controls.Add(box);
				r.Cells.Add(valueCell);

				this.Controls.Add(r);
			}
		}

		/// <summary>
		/// This is the hook for subclasses to persist the edited object; the base does nothing.
		/// </summary>
		protected virtual void Update(object data)
		{ }

		protected virtual void SaveData()
		{
			object o = DataSource;
			Type t = o.GetType();
			PropertyInfo[] props = t.GetProperties();

			foreach (PropertyInfo p in props)
			{
				if (p.CanWrite)
				{
					TextBox box = FindControl(p.Name) as TextBox;
					if (box != null)
					{
						try
						{
							// A string property takes the text directly; any other type throws
							// here and falls through to conversion.
							p.SetValue(o, box.Text, null);
						}
						catch
						{
							try
							{
								Type pt = p.PropertyType;
								// A property type with no base type, such as an interface, gives a
								// null BaseType and makes this throw, which the last catch below
								// swallows.
								if (pt.BaseType.Equals(typeof(Enum)))
								{
									// Enum.Parse accepts a member name or its number, so both
									// 'Red' and '1' can set an enum that has such a member.
									p.SetValue(o, Enum.Parse(pt, box.Text), null);
								}
								else if (pt == typeof(Guid))
								{
									p.SetValue(o, new Guid(box.Text), null);
								}
								else
								{
									// Other types go through Convert.ChangeType, so '42' becomes
									// 42 for an int property, while 'abc' throws a
									// FormatException.
									p.SetValue(o, Convert.ChangeType(box.Text, pt), null);
								}
							}
							catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
							{
								// Text that does not read as the property's type: the error page tells the
								// user and ends the request, so nothing is saved.
								PageHelper.RedirectErrorPage("设置失败! " + p.Name + " 的值无效: " + box.Text);
								return;
							}
							catch
							{
							}
						}
					}
				}
			}
			// Update is handed the object only when every value read; a type that takes no text,
			// such as a list or an interface, is passed over.
			Update(o);
		}
	}
}

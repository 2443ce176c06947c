/*
 * Lets the signed-in member bind a mobile number by texting a six-digit code and then checking it.
 * send_Click validates the number with ValiMob. CreateCode then stores the code, the target number
 * and the send count in session before the text goes out. ok_Click compares the entered code with
 * that session entry and saves the stored number onto the member loaded in OnLoad. The session
 * count caps attempts, so every send must go through CreateCode for the cap to grow.
 */
using System;
using System.Text;
using Meta.Controls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Meta.Passport;
using System.Text.RegularExpressions;
using System.Collections.Specialized;
using System.Security.Cryptography;
using Meta.Contents;

namespace Meta.Member
{
	/// <summary>
	/// 绑定页面
	/// </summary>
	public class Binding : FormPage
	{
		protected HtmlTableRow sendc,valic,mymob;
		protected TextBox mob,code;
		protected Button send, send2;
		protected Button ok;
		protected Label mym;
		string bindingKey = "__mobbindingKey";
		Member m;
		
		/// <summary>
		/// The member is reloaded on every request because ok_Click writes to it, while row
		/// visibility is set only on the first request and carried across postbacks by the controls
		/// themselves.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			m = ProfileAccess.GetMember(Users.CurrentUser.UserId);
			if (!this.Page.IsPostBack)
			{
				if(!string.IsNullOrEmpty(m.Mob))
				{
					sendc.Visible = false;
					mym.Text = m.Mob;
				}
				else
				{
					mymob.Visible = false;
				}
				valic.Visible = false;
			}
			send.Click += new EventHandler(send_Click);
			send2.Click += new EventHandler(send_Click);
			send2.Enabled = false;
			ok.Click += new EventHandler(ok_Click);
		}


		//验证手机，规则
		private bool ValiMob(string mobile,ref string msg)
		{
			int sendCount = TypeParse.ToInt(this.Session[bindingKey + "_count"] as string, 0);
			// The count is raised by CreateCode, so once six codes have been sent in this session
			// this check fails.
			bool v = sendCount < 6;//每次尝试只有6次机会
			if (v)
			{
				// Accepts exactly 11 digits starting with 13 or 15, e.g. 13812345678; spaces or
				// any other prefix are rejected.
				v = Regex.IsMatch(mobile, "^(13|15)\\d{9}$");
				if(!v)
				{
					msg = "输入的手机号码不正确！";
				}
			}
			else
			{
				msg = "不要频繁的发送！";
			}
			if (v)
			{
				// v is true at this point, so the comparison holds exactly when the number is
				// already bound.
				if(v == ProfileAccess.MobIsBind(mobile))
				{
					msg = "手机号码已使用！";
					v = false;
				}
			}
			return v;
		}

		void send_Click(object sender, EventArgs e)
		{
			if (!Sms.HasSmapi)
			{
				PageHelper.ShowDialog("未找到短信发送组件！", this);
				return;
			}
			string msg = "";
			if (!ValiMob(mob.Text,ref msg))
			{
				PageHelper.ShowDialog(msg, this);
				return;
			}
			ISMS sms = Meta.Contents.Sms.GetSms();
			if (sms != null)
			{
				try
				{
					// The rows switch to the code-entry step only if Send returns without
					// throwing.
					sms.Send(CreateCode().Code, mob.Text,DateTime.Now,new NameValueCollection(),ref msg);
					sendc.Visible = false;
					valic.Visible = true;
				}
				catch 
				{
				}
			}
		}

		MobCode CreateCode()
		{
			byte[] bytes = new byte[4];
			using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
			{
				rng.GetBytes(bytes);
			}
			// Modulo 899999 gives 0 to 899998, so codes run from 100000 to 999998; a random value
			// of 900000 leaves 1 and the code 100001.
			string code = (100000 + (int)(BitConverter.ToUInt32(bytes, 0) % 899999)).ToString();
			int sendCount = TypeParse.ToInt(this.Session[bindingKey + "_count"] as string, 0) + 1;
			MobCode rtn = new MobCode(code);
			this.Session[bindingKey] = rtn;
			// The number is stored with the code so that ok_Click binds the number that received
			// it, even if the text box is changed afterwards.
			this.Session[bindingKey + "_mob"] = mob.Text;
			this.Session[bindingKey + "_count"] = sendCount.ToString();
			CookieHelper.WriteCookie(bindingKey, sendCount.ToString(), 30);
			return new MobCode(code);
		}

		void ok_Click(object sender, EventArgs e)
		{
			MobCode c = Session[bindingKey] as MobCode;
			string mobile = Session[bindingKey + "_mob"] as string;
			// Both session entries must exist, so confirming before any code was sent always
			// fails.
			if (c!=null&&mobile!=null&&c.Code == code.Text)
			{
				//绑定成功
				m.Mob = mobile;
				ProfileAccess.Access(m, Data.ActionType.Update);
				mym.Text = m.Mob;

				valic.Visible = false;
				mymob.Visible = true;
			}
			else
			{
				PageHelper.ShowDialog("验证码错误！", this);
			}
		}

		public class MobCode
		{
			public readonly DateTime CreateTime;
			public readonly string Code;
			public MobCode(string code)
			{
				CreateTime = DateTime.Now;
				Code = code;
			}
		}
	}
}

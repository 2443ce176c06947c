/*
 * Runs an installation wizard on one page: the current step number lives in a cookie, the matching
 * Step control is created by reflection and placed in the placeholder, and the two buttons take
 * their enabled state from that step and pass clicks on to it. Steps advance by changing StepNum
 * and transferring to the same path, which rebuilds the page for the new number.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Meta.Install
{
    public class InstallPage : Page 
    {
        protected PlaceHolder place;
        protected Button btPrevious;
        protected Button btNext;
        /// <summary>
        /// Lets steps reach the Next button, so that Step4 can disable it after a failure.
        /// </summary>
        internal Button Next
        {
            get
            {
                return this.btNext;
            }
        }
        private Step step;
         
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now;
            Response.Expires = 0;
            Response.CacheControl = "no-cache";

            step = this.GetStepByNum(StepNum);
            place.Controls.Clear();
            place.Controls.Add(step);
            btNext.Enabled = step.NextEnabled;
            btPrevious.Enabled = step.PreviousEnabled;
            // Handlers are attached during Load, before postback events are raised, so a click in
            // this request reaches the step built just above.
            btNext.Click += new EventHandler(btNext_Click);
            btPrevious.Click += new EventHandler(btPrevious_Click);
        }

        private void btPrevious_Click(object sender, EventArgs e)
        {
            step.Previous();
        }

        private void btNext_Click(object sender, EventArgs e)
        {
            step.Next();
        }

        public static void SetCookie(string name, object value)
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies[name];
            if (cookie == null)
            {
                cookie = new HttpCookie(name);
                // The new cookie is also put into the request so GetCookie sees it later in this
                // request, which a Server.Transfer to the same path relies on.
                HttpContext.Current.Request.Cookies.Add(cookie);
            }
            cookie.Value = HttpUtility.UrlEncode(value.ToString());
            HttpContext.Current.Response.AppendCookie(cookie);
        }

        public static string GetCookie(string name)
        {
            if (HttpContext.Current.Request.Cookies != null && HttpContext.Current.Request.Cookies[name] != null)
                return HttpUtility.UrlDecode(HttpContext.Current.Request.Cookies[name].Value);
            else
                return "";
        }

        
        const string STR_STEP_KEY = "__install_step";
         
        public static int StepNum
        {
            get
            {
                string __install_step = GetCookie(STR_STEP_KEY);
                if(!string.IsNullOrEmpty(__install_step)){
                    try
                    {
                        // A missing or non-numeric cookie falls back to step 1; any other integer,
                        // including 0, is returned as is and left to GetStepByNum.
                        return int.Parse(__install_step);
                    }
                    catch { 
                    
                    }
                }
                return 1;
            }
            set
            {
                SetCookie(STR_STEP_KEY, value);
            }
        }
         
        private Step GetStepByNum(int stepNumber)
        {
            // For 3 this asks for Meta.Install.Step3; a number with no such type, such as 0,
            // resets the cookie to 1 and shows Step1.
            Type type = Type.GetType("Meta.Install.Step" + stepNumber);
            if (type != null)
            {
                return Activator.CreateInstance(type) as Step;
            }
            else
            {
                StepNum = 1;
                return new Step1();
            }

        }

         
    }
}

/*
 * Lets a user pick one field of a content type and queue a background task that rewrites that
 * field across a set of contents. OnLoad works out the content type in a fixed order: the "t"
 * query value, then the child content from "cc", then the channel from "c", then the default type.
 * On the first request it fills the field list, and on every request it refills the state and type
 * fields that ok_Click reads. ok_Click collects the matching contents from the query string and
 * hands them, with the chosen field and the two text boxes, to AsyncTaskRuntime. The same file
 * also holds a content-type drop-down and a user-group check-box list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Meta.Contents;
using System.Web.UI;
using System.Web.UI.WebControls;
using Meta.Controls;
using Meta.Passport;
using Meta.Data;
using System.Reflection;

namespace Meta.Web.UI
{
   /// <summary>
   /// Popup page whose OnLoad must run before ok_Click, because the handler reads the fields OnLoad
   /// fills on every request.
   /// </summary>
   public class ChangeField :FormPage
    {
       protected DropDownList fields;
       protected TextBox cvalue;
       protected TextBox reg;
       protected Button ok;

       /// <summary>
       /// Channel id from the "c" query value, read again on each request; ok_Click passes it to
       /// Validator.GetMyAdmins.
       /// </summary>
       int channelId;
       /// <summary>
       /// Content type resolved in OnLoad; it is never null afterwards, because the default type is
       /// the last fallback.
       /// </summary>
       PluginItem pulg;
       /// <summary>
       /// Set only when the "cc" query value is above -1; it also decides which query ok_Click
       /// runs.
       /// </summary>
       ChildContent currentChild;
       /// <summary>
       /// Always 0 or 1 after OnLoad; 1 selects not-approved contents in ok_Click.
       /// </summary>
       int state;

       protected override void OnLoad(EventArgs e)
       {
           base.OnLoad(e);
           // Any positive "s" value becomes 1, so "s=7" and "s=1" behave the same; zero or
           // negative values stay as they are.
           state = MContext.GetIntFromQueryString("s");
           if (state > 0)
           {
               state = 1;
           }
           // Each later lookup runs only while pulg is still null, so an explicit "t" value wins
           // over the child content's type and the channel's type.
           pulg = ContentConfig.GetConfig().Get(MContext.GetIntFromQueryString("t"));
           int childId = MContext.GetIntFromQueryString("cc");
           if (childId > -1)
           {
               currentChild = Channels.GetChildContent(childId, false);
           }
           if (pulg == null && currentChild != null)
           {
               pulg = ContentConfig.GetConfig().Get(currentChild.ContentType);
           }

           channelId = MContext.GetIntFromQueryString("c");
           Channel cn = channelId > 0 ? Channels.GetChannel(channelId) : null;
           if (pulg == null && cn != null)
           {
               pulg = ContentConfig.GetConfig().Get(cn.ContentType);
           }
           if (pulg == null)
           {
               pulg = ContentConfig.DefaultType();
           }

           // Items are added only on the first request; on postback the drop-down keeps its items
           // through view state, so fields.SelectedValue is still available in ok_Click.
           if (!Page.IsPostBack)
           {
               PropertyInfo[] ps = pulg.Type.GetProperties();
               foreach (PropertyInfo pinfo in ps)
               {
                   // A property is offered only if it can be both read and written, has one of the
                   // plain types in showTypes, and is not named in hideFields.
                   if (pinfo.CanRead && pinfo.CanWrite && InShow(pinfo.PropertyType) && !InHide(pinfo.Name))
                   {
                       // The item text is the localized name and the value is the raw property
                       // name, which ok_Click passes on.
                       fields.Items.Add(new ListItem(ResourceLoader.GetString( pinfo.Name), pinfo.Name));
                   }
               }
               // Extension fields of the channel are added after the type's own properties, with
               // the extension name as both text and value.
               if (cn != null && cn.ExtendId > 0)
               {
                   List<ExtendField> eps = DataExtend.GetFields(cn.ExtendId);
                   foreach (ExtendField epinfo in eps)
                   {
                       fields.Items.Add(new ListItem(epinfo.ExtendName, epinfo.ExtendName));
                   }
               }
           } 
           // Handlers are not kept between requests, so the click handler has to be attached on
           // every load, postbacks included.
           ok.Click += new EventHandler(ok_Click);
       }
 
       /// <summary>
       /// Property names that are never offered for bulk change; InHide compares against them
       /// without regard to case.
       /// </summary>
       string[] hideFields = new string[]{    "id",
										"userip",
										"poll",
										"item",
										"fields",
										"pagesize",
										"pageindex",
										"pagelength",
										"ThumbnailIndexOfImages",
										"ThumbnailWidth",
										"ThumbnailHeight",
										"AutoPaging",
										"SrcPrefix",
										"childid",
										"channelid",
										"userid",
										"adminid",
										"recommends",                                                                                
										"ApprovedBy",                                         
                                        "Images",
                                        "SortOrder"
									};

       /// <summary>
       /// Only these exact types are listed; InShow uses ==, so a nullable int or a bool property
       /// is left out.
       /// </summary>
       Type[] showTypes = new Type[] { typeof(string), typeof(int), typeof(decimal), typeof(double), typeof(float), typeof(DateTime) };

       /// <summary>
       /// Returns true only when t is exactly one of showTypes; derived or nullable types do not
       /// match.
       /// </summary>
       bool InShow(Type t)
       {
           foreach (Type tt in showTypes)
           {
               if (t == tt)
               {
                   return true;
               }
           }
           return false;
       }

       /// <summary>
       /// Case-insensitive match using the current culture, so "UserId" is hidden by the entry
       /// "userid".
       /// </summary>
       bool InHide(string n)
       {
           foreach (string pstr in hideFields)
           {
               if (pstr.Equals(n, StringComparison.CurrentCultureIgnoreCase))
               {
                   return true;
               }
           }
           return false;
       }

       /// <summary>
       /// Builds the same content selection the list page used, from the query string, and queues
       /// the field change as a background task.
       /// </summary>
       void ok_Click(object sender, EventArgs e)
       {

           string userid = Page.Server.UrlDecode(MContext.GetQueryString("u"));
           int id = TypeParse.ToInt(userid);

           // When the "u" value parses to -1, the raw decoded string is used for the lookup
           // instead of a number; a user that is not found gives uid -1.
           User user = id == -1 ? Users.GetUser(userid) : Users.GetUser(id);
           int uid = user == null ? -1 :user.UserId;

           string word = Page.Server.UrlDecode( MContext.GetQueryString("w"));
           int chid = MContext.GetIntFromQueryString("c");

           DateTime sdt = TypeParse.ToDateTime(Page.Request["sd"], DateTime.MinValue);
           DateTime edt = TypeParse.ToDateTime(Page.Request["ed"], DateTime.MinValue);

           // The channels returned for channelId decide the channel filter when no child content
           // is set.
           List<Channel> sublst = Validator.GetMyAdmins(channelId);

           List<int> chlst = new List<int>();
           // state 1 selects not-approved contents; 0 or a negative value selects approved ones.
           ApproveState approveState = state > 0 ? ApproveState.NotApproved : ApproveState.Approved;
           foreach (Channel c in sublst)
           {
               chlst.Add(c.ChannelId);
           }
           
           ObjectSet odsSelected = null;

           // A child content takes priority and filters by the parent guid in "p"; otherwise the
           // channel list is used; if both are missing an empty set is queued.
           if (currentChild != null)
           {
               // Page 1 with a page size of 99999 fetches all matches in one call, up to that cap.
               odsSelected = Accessor.GetContents(pulg.Code, uid, MContext.GetGuidFromQueryString("p"), approveState, word, sdt, edt, 1, 99999, new SortOrder());
           }
           else if (chlst.Count > 0)
           {
               odsSelected = Accessor.GetContents(pulg.Code, uid, chlst.ToArray(), approveState, word, sdt, edt, 1, 99999, new SortOrder());
           }
           else
           {
               odsSelected=new ObjectSet();
           }

           // The chosen field name, the reg text and the new value text go to the task unchanged,
           // together with the selected contents.
           TaskChangeContentField tf = new TaskChangeContentField(odsSelected.List,fields.SelectedValue, reg.Text, cvalue.Text);
           Meta.Tasking.AsyncTaskRuntime.Instance().RegistTask(tf, "批量更改内容");
           // Closes the popup in the parent window once the task is queued; the work itself runs
           // later.
           Page.Response.Write("<script>parent.hidePopWin(false);</script>");
       }
    }

   /// <summary>
   /// Drop-down of the content types the current user may post, filled once on the first request.
   /// </summary>
   public class MyContentType : DropDownList
   {
       protected override void OnLoad(EventArgs e)
       {
           base.OnLoad(e);

           if (!Page.IsPostBack)
           {
              List<PluginItem> pitems= ContentConfig.GetConfig().Items;
               foreach (PluginItem item in pitems)
               {
                   // A type is listed only if it is enabled, visible, and allowed by
                   // Validator.PostInType for its ID.
                   if (item.Enabled && Validator.PostInType(item.ID) && item.Visible)
                   {
                       // The text is the type name after ResourceLoader.Replace, and the value is
                       // the numeric ID as a string.
                       Items.Add(new ListItem(ResourceLoader.Replace(item.Name), item.ID.ToString()));
                   }
               }
           }
       }
   }

    /// <summary>
    /// Check-box list of user groups that exposes its checked ids as one comma-separated string
    /// through IValue.
    /// </summary>
    public class UserGroupCheckBoxList : CheckBoxList,IValue
    {
        /// <summary>
        /// The groups are bound in OnInit on every request, so the items exist before posted check
        /// states are applied.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            DataTextField = "GroupName";
            DataValueField = "GroupId";
            DataSource =Meta.Contents.UserGroups.GetGroups();
            DataBind();            
        }

        public string SelectedIds
        {
            get
            {
                // Collects the values of checked items in list order, e.g. groups 2 and 5 give
                // "2,5"; nothing checked gives an empty string.
                List<string> ids = new List<string>();
                foreach( ListItem li in Items)
                {
                    if (li.Selected)
                        ids.Add(li.Value);
                }
                return String.Join(",", ids.ToArray());
            }
            set
            {
                // Only adds checks: items checked before stay checked, and ids with no matching
                // item are ignored.
                string[] strIds = value.Split(',');
                foreach (string id in strIds)
                {
                    foreach (ListItem li in Items)
                    {
                        if (li.Value == id)
                            li.Selected = true;
                    }
                }
            }
        }

        public void SetParam(object o)
        {
            
        }


        /// <summary>
        /// IValue access to SelectedIds, so a stored string round-trips through this property.
        /// </summary>
        public object Value
        {
            get
            {
                return SelectedIds;
            }
            set
            {
                // The null check matters because the SelectedIds setter calls Split on the value.
                if(value!=null)
                  SelectedIds = value.ToString();
            }
        }

    }

}

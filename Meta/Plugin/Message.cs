/*
 * Message is the entity for a guestbook message. It holds contact details, subject and content,
 * moderation fields (display, reply and state), the message group and a view count. FieldsHtml
 * renders the extra fields as HTML table rows, Valiadate checks rights per message group, and
 * Update only clears cached message data.
 */
using System;
using Meta.Data;
using System.Collections.Specialized;
using System.Web;

namespace Meta.Plugin
{
    	/// <summary>
    	/// Message 的摘要说明
    	/// </summary>
    	public class Message:BaseObject
    	{

            private int id;
            private string name;
            private bool sex;
            private string email;
            private string contact;
            private string subject;
            private string content;
            private string ipaddress;
            private bool display;
            private int userid;
            private int groupId;//留言分组
            private string reply;//回复
            /// <summary>
            /// A new message starts in state 0, dated when the object is created.
            /// </summary>
            private int state = 0;//状态
            private DateTime  createdate = DateTime.Now;

            private int totalView;


           public int Id
           {
               get {  return id;  }
               set { id=value;  }
           }

           public string Name
           {
               get {  return name;  }
               set { name=value;  }
           }

           public bool Sex
           {
               get {  return sex;  }
               set { sex=value;  }
           }

           public string Email
           {
               get {  return email;  }
               set { email=value;  }
           }

           public string Contact
           {
               get {  return contact;  }
               set { contact=value;  }
           }

           public string Subject
           {
               get {  return subject;  }
               set { subject=value;  }
           }

           public string Content
           {
               get {  return content;  }
               set { content=value;  }
           }

           public bool Display
           {
               get {  return display;  }
               set { display=value;  }
           }

           public int UserId
           {
               get {  return userid;  }
               set { userid=value;  }
           }

          public DateTime CreateDate
           {
               get {  return createdate;  }
               set { createdate=value;  }
           }

           public string IPAddress
           {
               get {  return ipaddress;  }
               set { ipaddress=value;  }
           }

           public int GroupId
           {
               get
               {//留言分组编号 
                   return groupId; 
                }
               set { groupId=value;  }
           }

           public string Reply
           {
               get
               {//回复 
                   return reply; 
               }
               set { reply = value; }
           }

           public int TotalView
           {
               get { return totalView; }
               set { totalView = value; }
           }

           /// <summary>
           /// 留言状态
           /// </summary>
           public int State
           {
               get { return state; }
               set { state = value; }
           }
           /// <summary>
           /// Passes Fields and an empty collection to TextPropertySerializer, then emits one
           /// &lt;tr&gt;&lt;th&gt;name&lt;/th&gt;&lt;td&gt;value&lt;/td&gt;&lt;/tr&gt; for each
           /// pair the collection holds. Both name and value are HTML-encoded, and no pairs give
           /// "".
           /// </summary>
           public string FieldsHtml
           {
               get
               {
                   NameValueCollection settings= new NameValueCollection();
                  SerializationHelper.TextPropertySerializer(this.Fields,settings);
                  string str="";
                  foreach(string key in settings.Keys)
                  {
                      str += "<tr><th>" + HttpUtility.HtmlEncode(key) + "</th><td>" + HttpUtility.HtmlEncode(settings[key]) + "</td></tr>";
                  }
                  return str;
               }
           }

           /// <summary>
           /// The permission id is the msggroup dictionary type's ID plus 20000, and the operation
           /// is the message's group id. For example, type ID 5 and group 3 check operation 3 under
           /// 20005.
           /// </summary>
           public override bool Valiadate()
           {
               EnumType et=  Dictionarys.GetDDType("msggroup");
               return Meta.Passport.Permissions.Validate(et.ID + 20000, groupId);
           }
           /// <summary>
           /// Overrides the base Update without calling it. It drops every cache entry matching
           /// "message" and reports success, and writes no data itself.
           /// </summary>
           public override bool Update()
           {
               MCache.RemoveByPattern("message");
               return true;
           }
           /// <summary>
           /// new hides the base statics, and EntityCode "msg" names messages to the data layer.
           /// </summary>
           public new static int OperateId = 3;
           public new static string EntityCode = "msg";

    	}
}

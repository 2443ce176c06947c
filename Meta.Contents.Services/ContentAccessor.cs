/*
 * Provides content administration operations: paged listing of contents and comments, deletion,
 * approval, sticking, recommending, editing through hashtables, storing attachments and images,
 * and queuing page generation. Most batch operations take ContentData items, check Admin
 * permission on each item's channel for the current user, and quietly skip items that fail.
 * Comment deletion and generation check a ChannelAdmin code instead. GetContent and SetContent map
 * a content's properties to lowercase hashtable keys by reflection. GetMyAdmins walks the channel
 * tree to collect the channel IDs the user administers, and GetContents limits its query to them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Meta;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using Meta.Data;
using Meta.Passport;
using Meta.Contents.Common;
using System.IO;
using System.Drawing;

namespace Meta.Contents.Services
{
	/// <summary>
	/// 内容服务
	/// </summary>
	public class ContentAccessor : Service
	{
		/// <summary>
		/// 得到内容集合
		/// </summary>
		/// <param name="contentType"></param>
		/// <param name="userId">用户ID</param>
		/// <param name="channelId"></param>
		/// <param name="state"></param>
		/// <param name="keyWord"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <returns></returns>
		public ObjectSet GetContents(int contentType, int userId,int channelId, ApproveState state, string keyWord, DateTime startDate, DateTime endDate, int pageIndex, int pageSize)
		{
			// The query is limited to channels the user administers; if none qualify, an empty
			// array is passed.
			int[] admins=GetMyAdmins(channelId).ToArray();
			ObjectSet set = Accessor.GetContents(ContentConfig.GetCode(contentType),  userId, admins, state, keyWord, startDate, endDate, pageIndex, pageSize, new SortOrder());
			ObjectSet retset = new ObjectSet();
			retset.TotalCount = set.TotalCount;
			ContentData cd;
			// Each entity is copied into a ContentData. TotalCount comes from the query, so paging
			// reflects every match, not just this page.
			foreach (Content c in set.List)
			{
				cd = new ContentData();
				this.Copy(c, cd);
				retset.List.Add(cd);
			}
			return retset;
		}
		/// <summary>
		/// 得到评论
		/// </summary>
		/// <param name="id"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <returns></returns>
		public ObjectSet GetComments(Guid id, int pageIndex, int pageSize)
		{
			ObjectSet retset = new ObjectSet();
			ObjectSet set = Comments.GetComments(id, pageIndex, pageSize);
			retset.TotalCount = set.TotalCount;
			CommentData cd;
			// Comment entities are copied into CommentData the same way, keeping the query's total
			// count.
			foreach (Comment c in set.List)
			{
				cd = new CommentData();
				this.Copy(c, cd);
				retset.List.Add(cd);
			}
			return retset;
		}
		/// <summary>
		/// 删除评论
		/// </summary>
		/// <param name="ids"></param>
		public void DelComments(int[] ids)
		{
			User user = CurrentUser;
			// A single check with code 5 gates the whole batch; on failure it throws before
			// anything is deleted.
			if (Permissions.Validate(PermissionDefine.ChannelAdmin, 5, user))
			{
				Comment c;
				foreach (int id in ids)
				{
					// Delete needs only the Id, so a bare Comment carries it.
					c = new Comment();
					c.Id = id;
					Comments.Access(c, ActionType.Delete);
				}
			}
			else throw new System.ApplicationException("没权限执行");
		}
		/// <summary>
		/// 删除内容
		/// </summary>
		/// <param name="data">内容数据集合</param>
		/// <param name="type"></param>
		public void DelContents(object[] data, int type)
		{
			User user = CurrentUser;
			ContentConfig conf = ContentConfig.GetConfig();
			List<Content> contents = new List<Content>();
			Content c;
			// Each element must be a ContentData. Items whose channel fails the Admin check are
			// skipped without error.
			foreach (ContentData d in data)
			{
				if (Permissions.Validate(d.ChannelId, ContentPermissionType.Admin, user))
				{					
					// Creates an instance of the type configured for `type`, with only Id and
					// ContentId set, which is all the delete needs.
					c = conf.Get(type).CreateInstance() as Content;
					c.Id = d.Id;
					c.ContentId = d.ContentId;
					contents.Add(c);
				}
			}
			// Deletions run only after every item has been checked.
			foreach (Content c1 in contents)
			{
				Accessor.Access(c1, ActionType.Delete);
			}
		}
		/// <summary>
		/// 更新内容
		/// </summary>
		public void Update(object[] data,int type)
		{
			User user = CurrentUser;
			string code = ContentConfig.GetCode(type);
			List<Content> contents = new List<Content>();
			Content old;
			foreach (ContentData d in data)
			{
				if (Permissions.Validate(d.ChannelId, ContentPermissionType.Admin, user))
				{
					// The stored entity is reloaded rather than trusting the client data.
					old = Accessor.GetContent(code,d.ContentId);
					contents.Add(old);
				}
			}
			// The work is handed to the async task runtime, so Update returns before any pages
			// refresh.
			TaskAllowContents task = new TaskAllowContents(contents,true,false);
			Tasking.AsyncTaskRuntime.Instance().RegistTask(task, "客户端更新页面");
		}
		/// <summary>
		/// 推荐内容
		/// </summary>
		public void AppedRecom(object[] data,int type,string[] res)
		{
			User user = CurrentUser;
			string code = ContentConfig.GetCode(type);			
			foreach (ContentData d in data)
			{
				if (Permissions.Validate(d.ChannelId, ContentPermissionType.Admin, user))
				{
					// The same res array is applied to every permitted item.
					Accessor.AppedRecommends(code, d.ContentId,res);					
				}
			}			
		}
		/// <summary>
		/// 置顶内容
		/// </summary>
		public void Stick(object[] data,int type)
		{
			User user = CurrentUser;
			string code = ContentConfig.GetCode(type);
			Content c;
			foreach (ContentData d in data)
			{
				if (Permissions.Validate(d.ChannelId, ContentPermissionType.Admin, user))
				{
					c = Accessor.GetContent(code, d.ContentId);
					// Stamps the current time and raises the stored SortOrder by one, e.g. 3
					// becomes 4; repeating the call raises it again.
					Accessor.PropertiesUpdate(code, c.ContentId, new string[] { "dateline","SortOrder" }, new object[] { DateTime.Now, c.SortOrder+1 });					
				}
			}
		}
		/// <summary>
		/// 获取内容
		/// </summary>
		public Hashtable GetContent(int type,Guid gid,int id)
		{
			string code = ContentConfig.GetCode(type);
			// An empty Guid selects lookup by integer id; otherwise the Guid is used.
			Content c= gid==Guid.Empty?Accessor.GetContent(code,id):Accessor.GetContent(code, gid);
			if (c == null)
			{
				// When nothing is found, a fresh instance is returned, so the caller still gets
				// the full key set with default values.
				c= ContentConfig.GetConfig().Get(type).CreateInstance() as Content;
			}
			System.Reflection.PropertyInfo[] ps = c.GetType().GetProperties();
			Hashtable ht = new Hashtable();
			object val;
			foreach (System.Reflection.PropertyInfo p in ps)
			{
				// Skips the indexer named Item and read-only properties, so only settable
				// properties round-trip through SetContent.
				if (p.Name != "Item" && p.GetSetMethod() != null && p.CanRead)
				{
					val = p.GetValue(c, null);
					// Enums are sent as their integer values, e.g. a member with underlying value
					// 2 becomes 2.
					if (val is Enum)
						val = Convert.ChangeType(val, typeof(int));					
					// Keys are lowercased; Hashtable.Add throws if two property names differ only
					// in case.
					ht.Add(p.Name.ToLower(), val);
				}
			}
			return ht;
		}
		/// <summary>
		/// 保存内容
		/// </summary>
		public void SetContent(int type,Hashtable data)
		{
			User user = CurrentUser;
			string code = ContentConfig.GetCode(type);
			Content c = null;
			// A positive id means an update of stored content; otherwise new content is created.
			int id = TypeParse.ToInt(data["id"]);
			if (id > 0)
			{
				c = Accessor.GetContent(code,id);
				// Existing content is checked against its stored channel before any values are
				// applied.
				if (!Permissions.Validate(c.ChannelId, ContentPermissionType.Admin, user))
					throw new System.ApplicationException("没权限执行");
			}
			else
			{
				c = ContentConfig.GetConfig().Get(type).CreateInstance() as Content;
			}
			Type t = c.GetType();
			System.Reflection.PropertyInfo[] ps = t.GetProperties();
			System.Reflection.PropertyInfo pi;
			Type pt;
			foreach (string hkey in data.Keys)
			{
				pi = null;
				// Keys match property names case-insensitively; keys without a match are ignored.
				foreach (System.Reflection.PropertyInfo p in ps)
				{
					if (p.Name.ToLower() == hkey.ToLower())
					{
						pi = p;
						break;
					}
				}
				if (pi!= null)
				{
					try
					{
						// A direct set is tried first; a type mismatch falls through to
						// conversion.
						pi.SetValue(c, data[hkey], null);
					}
					catch
					{
						pt = pi.PropertyType;
						if (pt.BaseType.Equals(typeof(System.Enum)))
						{
							// For enum properties, Enum.ToObject turns an integer such as 2 into
							// the member with that value.
							pi.SetValue(c, Enum.ToObject(pt, data[hkey]), null);
						}
						else
						{
							try
							{
								// Other types go through Convert.ChangeType, e.g. the string "5"
								// into an int; if that fails, the property keeps its value.
								pi.SetValue(c, Convert.ChangeType(data[hkey], pt), null);
							}catch{}
						}
					}
				}
			}			
			// Checked after the values are applied, because ChannelId may have come from data. New
			// content needs Add, and existing content needs Admin on the resulting channel.
			if (!Permissions.Validate(c.ChannelId, id > 0 ? ContentPermissionType.Admin : ContentPermissionType.Add, user))
				throw new System.ApplicationException("没权限执行");
			// The same id test chooses Update or Add.
			Accessor.Access(c, id > 0 ? ActionType.Update : ActionType.Add);

		}
		/// <summary>
		/// 审批内容
		/// </summary>
		public void Approval(object[] data, int type,ApproveState state)
		{
			User user = CurrentUser;
			string code = ContentConfig.GetCode(type);
			foreach (ContentData d in data)
			{
				if (Permissions.Validate(d.ChannelId, ContentPermissionType.Admin, user))
				{
					Accessor.GetContent(code, d.ContentId);
					Accessor.PropertiesUpdate(code, d.ContentId, 
						new string[] { "State","ApprovedBy"},
						new object[]{(int)state,user.NickName});
				}
			}
		}
		/// <summary>
		/// 附件获取
		/// </summary>
		public Stream GetAtt(int id)
		{			
			Attachment att=Attachments.GetAttachment(id);
			if (att != null)
			{
				// The whole file is read into memory. Null is returned when the attachment id is
				// unknown.
				byte[] fileContent = System.IO.File.ReadAllBytes(MContext.MapPath(att.FullName));
				return new MemoryStream(fileContent);
			}
			return null;
		}
		/// <summary>
		/// 附件设定
		/// </summary>
		public int SetAtt(string file,byte[] stream,int id)
		{
			// These extensions decide whether the upload goes through the watermark path.
			string[] extimgs = new string[]{"jpg","jpeg","jpe","gif","png"};
			Attachment att = null;
			string dir="";
			if(id>0)
			{
				 // An existing attachment is updated in place, keeping its id.
				 att=Attachments.GetAttachment(id);
			}
			string path = SiteConfig.GetConfig().UploadfilesPath;
			string exp=Path.GetExtension(file).TrimStart('.');
			// dir starts empty, so a new path is built, e.g. "a.png" becomes
			// "yyyyMM/<filetime>.png" under the upload path.
			if (string.IsNullOrEmpty(dir))
			{
				string sdir = DateTime.Now.ToString("yyyyMM");				
				dir = sdir+ "/" + System.DateTime.Now.ToFileTime() + "." + exp;
				if (!System.IO.Directory.Exists(MContext.MapPath(path+"/"+sdir)))
				{
					Directory.CreateDirectory(MContext.MapPath(path + "/" + sdir));
				}
			}
			// Images are re-encoded through Image.Save only when watermarking is enabled; other
			// files are written byte for byte.
			if (StringHelper.InArray(exp, extimgs, true) && Watermarks.Watermark)
			{
				System.Drawing.Image img= Image.FromStream(new System.IO.MemoryStream(stream));				
				Watermarks.DoWatermark(img);
				img.Save(MContext.MapPath(path + "/" + dir));
				img.Dispose();
			}
			else
			{
				FileStream s = System.IO.File.OpenWrite(MContext.MapPath(path + "/" + dir));
				s.Write(stream, 0, stream.Length);
				s.Close();
			}
			
			if (att == null)
			{
				att = new Attachment();
				att.FileName = file;
				att.FilePath = dir;
				// Add returns the id assigned by AttAccess; the update branch returns the id that
				// was passed in.
				return Attachments.AttAccess(att,ActionType.Add);
			}
			else
			{
				att.FileName = file;
				att.FilePath = dir;
				Attachments.AttAccess(att, ActionType.Update);
				return id;
			}
		}
		/// <summary>
		/// 上传图片
		/// </summary>
		public string UploadImage(string filename,byte[] bates)
		{
			string path = SiteConfig.GetConfig().UploadfilesPath;
			string exp = Path.GetExtension(filename).TrimStart('.');
			// Non-image extensions are rejected before anything is written.
			if (!StringHelper.InArray(exp, new string[] { "jpg", "jpeg", "jpe", "gif", "png" }, true))
				throw new System.ApplicationException("不允许的文件类型");
			string sdir = DateTime.Now.ToString("yyyyMM");
			string dir = sdir + "/" + System.DateTime.Now.ToFileTime() + "." + exp;
			if (!System.IO.Directory.Exists(MContext.MapPath(path + "/" + sdir)))
			{
				Directory.CreateDirectory(MContext.MapPath(path + "/" + sdir));
			}	

			// Every accepted upload is an image, so only the watermark setting decides this
			// branch.
			if (Watermarks.Watermark)
			{
				System.Drawing.Image img = Image.FromStream(new System.IO.MemoryStream(bates));
				Watermarks.DoWatermark(img);
				img.Save(MContext.MapPath(path + "/" + dir));
				img.Dispose();
			}
			else
			{
				FileStream s = System.IO.File.OpenWrite(MContext.MapPath(path + "/" + dir));
				s.Write(bates, 0, bates.Length);
				s.Close();
			}
			// Returns the upload-relative path, not the mapped physical path.
			return path + "/" + dir;
		}
		/// <summary>
		/// 更新生成
		/// </summary>
		/// <param name="cnsbyIndex">要更新列表频道ID</param>
		/// <param name="cnsbyCts">要更新内容频道ID</param>
		/// <param name="include">是否包含内容</param>
		/// <param name="topnew">最新数量</param>
		/// <param name="s">开始时间</param>
		/// <param name="e">结束时间</param>
		/// <param name="index">是否生成首页</param>
		public void Generate(int[] cnsbyIndex, int[] cnsbyCts, bool include,int topnew,DateTime s,DateTime e,bool index)
		{
			User user = CurrentUser;
			// Requires ChannelAdmin code 4; without it, nothing is queued and no exception is
			// thrown.
			if (Permissions.Validate(PermissionDefine.ChannelAdmin, 4, user))
			{
				if (index)
				{
					TaskIndexGenerator t1 = new TaskIndexGenerator();
					Meta.Tasking.AsyncTaskRuntime.Instance().RegistTask(t1, Meta.ResourceLoader.GetString("Update","home"));
				}
				if (cnsbyIndex != null && cnsbyIndex.Length >0)
				{
					List<IChannel> chs = new List<IChannel>();
					foreach (int id in cnsbyIndex)
					{
						// Channels are resolved by id and handed to one task for all list pages.
						chs.Add(Channels.GetChannel(id));
					}
					TaskGeneratCnIndex tm = new TaskGeneratCnIndex(chs,include);
					Meta.Tasking.AsyncTaskRuntime.Instance().RegistTask(tm, "更新列表");
				}
				if (cnsbyCts != null && cnsbyCts.Length > 0)
				{
					List<Channel> chs = new List<Channel>();
					foreach (int id in cnsbyCts)
					{
						chs.Add(Channels.GetChannel(id));
					}
					// topnew and the s–e range are passed on to limit which contents are
					// regenerated.
					TaskGeneratContents tm = new TaskGeneratContents(chs,topnew,s,e);
					Meta.Tasking.AsyncTaskRuntime.Instance().RegistTask(tm, "更新内容");
				}
			}			
		}
		/// <summary>
		/// 得到已加内容频道ID
		/// </summary>
		public List<int> GetMyAdmins(int channelId)
		{
			User user =CurrentUser;
			List<int> rets=new List<int>();
			Channel c= Channels.GetChannel(channelId);
			// If the user administers the requested channel, only that ID is returned; otherwise
			// its subchannels are searched.
			if(c != null && Permissions.Validate(channelId, ContentPermissionType.Admin, user))
				rets.Add(c.ChannelId);
			else
			{
				List<Channel> cns1 = Channels.GetChannels(channelId);
				SetMyAdmins(cns1, rets);
			}
			return rets;
		}
		private void SetMyAdmins(List<Channel> cns,List<int> rets)
		{
			User user = CurrentUser;
			foreach (Channel c in cns)
			{
				// Recursion stops at the first administered channel on each branch, so its
				// descendants are not listed separately.
				if (Permissions.Validate(c.ChannelId, ContentPermissionType.Admin, user))
					rets.Add(c.ChannelId);
				else if (c.Childs.Count > 0)
				{
					SetMyAdmins(c.Childs, rets);
				}
			}
		}
	}
}

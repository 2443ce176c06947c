/*
 * Serves channel, plugin, enumeration, task, password, site-setting, file and statistics calls for
 * a client, through methods on a Service subclass. The configuration and file methods first
 * validate a system permission for CurrentUser; when that fails they return null or do nothing
 * rather than throw. Site settings travel as Hashtables keyed by lower-cased SiteConfig property
 * names, read and written by reflection. Paths given by the client go through MContext.MapPath
 * before any file or directory call.
 */
using System;
using System.Collections.Generic;
using Meta.Contents.Common;
using System.Collections;
using Meta.Data;
using Meta.Passport;
using Meta.Tasking;

namespace Meta.Contents.Services
{ 
	public class App:Service
	{
		/// <summary>
		/// 获取频道列表
		/// </summary>
		public List<ChannelData> GetChannels()
		{
			// The user is read once and passed to both permission checks for every channel.
			User user = CurrentUser;		
			List<Channel> cns = Channels.GetChannels();
			List<ChannelData> rets = new List<ChannelData>();
			ChannelData cd;
			foreach (Channel c in cns)
			{
				 cd=new ChannelData();
				 this.Copy(c, cd);
				// Admin is tried before Add, so a user holding both gets 2. Add alone gives 1 and
				// neither gives 0.
				if (Permissions.Validate(cd.ChannelId, ContentPermissionType.Admin, user))
				{
					cd.Perm = 2;//管理
				}
				else if (Permissions.Validate(cd.ChannelId, ContentPermissionType.Add, user))
				{
					cd.Perm = 1;//录入
				}
				else
				{
					cd.Perm = 0;//无
				}
				rets.Add(cd);
			}
			return rets;
		}
		/// <summary>
		/// 获取功能插件列表
		/// </summary>
		public List<PluginData> GetPlugins(int type)
		{
			List<PluginData> rets = new List<PluginData>();
			List<PluginItem> pis = null;
			// A type of 0 lists the content plugins; any other value lists PluginConfig items.
			if (type == 0)
				pis = ContentConfig.GetConfig().Items;
			else
				pis = PluginConfig.GetConfig().Items;
			PluginData pd;
			foreach (PluginItem p in pis)
			{
				pd = new PluginData();
				this.Copy(p, pd);
				rets.Add(pd);
			}
			return rets;
		}
		/// <summary>
		/// 获取模型
		/// </summary>
		public System.Collections.Specialized.NameValueCollection GetEnums(string code)
		{
			List<EnumItem> eis= Dictionarys.GetDDEnums(code);
			System.Collections.Specialized.NameValueCollection nvs = new System.Collections.Specialized.NameValueCollection();
			foreach (EnumItem ei in eis)
			{
				// The key is the item id as text and the value its code. NameValueCollection.Add
				// appends, so a repeated id would come back as comma-joined codes.
				nvs.Add(ei.Id.ToString(),ei.Code);
			}
			return nvs;
		}
		/// <summary>
		/// 获取任务列表
		/// </summary>
		public Hashtable GetTasks()
		{
			Hashtable ht = new Hashtable();
			foreach (AsyncTask t in AsyncTaskRuntime.Instance().CurrentTasks.Values)
			{
				// Only live tasks are reported, each as an array of name, progress and start time
				// keyed by task id.
				if (t.IsAlive)
				{
					ht.Add(t.ID, new object[] { t.Name, t.TaskProgress(), t.StartedTime });
				}
			}			
			return ht;
		}
		/// <summary>
		/// 停止任务
		/// </summary>
		public void StopTask(string id)
		{
			AsyncTask t = AsyncTaskRuntime.Instance().CurrentTasks[id]as AsyncTask;
			// When the entry is not an AsyncTask, or has already finished, nothing is stopped.
			if (t != null && t.IsAlive)
			{
				t.Stop();
			}
		}
		/// <summary>
		/// 修改密码
		/// </summary>
		public bool ChangePawword(string oldpass, string newpss)
		{
			User user = CurrentUser;
			// The old password must validate for the current user's name; otherwise false is
			// returned and nothing changes.
			if (Users.ValidateUser(user.UserName, oldpass))
			{
				Users.ChangePassword(user.UserName, newpss);
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// 获取站点设置
		/// </summary>
		public Hashtable GetSiteConfig()
		{
			// Returns null, not an empty table, when ConfigAdmin is not granted.
			if (!Permissions.Validate(PermissionDefine.SystemAdmin, SystemPermissionType.ConfigAdmin, CurrentUser)) return null;
			SiteConfig config = SiteConfig.GetConfig();
			System.Reflection.PropertyInfo[] ps = config.GetType().GetProperties();
			Hashtable ht = new Hashtable();
			object val;
			foreach (System.Reflection.PropertyInfo p in ps)
			{
				// The indexer, named "Item", and any property that cannot be both read and written
				// are skipped, so the table holds only values SetSiteConfig can write back.
				if (p.Name != "Item" && p.CanWrite && p.CanRead)
				{
					val=p.GetValue(config,null);
					// Enum values leave as their integer value, e.g. a member defined as 2 is sent
					// as 2.
					if (val is Enum)
						val = Convert.ChangeType(val, typeof(int));
					ht.Add(p.Name.ToLower(), val);
				}		
			}
			return ht;
		}
		/// <summary>
		/// 设置站点设置
		/// </summary>
		public void SetSiteConfig(Hashtable cfg)
		{
			if (!Permissions.Validate(PermissionDefine.SystemAdmin, SystemPermissionType.ConfigAdmin, CurrentUser)) return;
			SiteConfig config = SiteConfig.GetConfig();
			Type t = typeof(SiteConfig);
			System.Reflection.PropertyInfo[] ps = t.GetProperties();
			System.Reflection.PropertyInfo pi;
			Type pt;
			// Each key is matched case-insensitively against SiteConfig's public properties. Keys
			// with no match are ignored.
			foreach (string hkey in cfg.Keys)
			{
				pi=null;
				foreach(System.Reflection.PropertyInfo p in ps)
				{
					if(p.Name.ToLower()==hkey.ToLower())
					{
						pi=p;
						break;
					}
				}
				if (pi!= null)
				{
					try
					{
						// The raw value is tried first. A type mismatch throws and falls through
						// to the conversions below.
						pi.SetValue(config, cfg[hkey], null);
					}
					catch
					{
						pt = pi.PropertyType;
						if (pt.BaseType.Equals(typeof(System.Enum)))
						{
							// Enum.ToObject turns a number into the enum member, e.g. 2 into the
							// member with value 2. This call sits outside any inner try.
							pi.SetValue(config, Enum.ToObject(pt, cfg[hkey]), null);
						}
						else
						{
							try
							{
								// Other types use Convert.ChangeType, e.g. the string "10" for an
								// int property. If that also fails, the property keeps its old
								// value.
								pi.SetValue(config, Convert.ChangeType(cfg[hkey], pt), null);
							}catch{}
						}
					}
				}
			}
			// Saved once, after every key has been tried.
			ConfigManager.SaveConfig(config);
		}
		/// <summary>
		/// 获取文件内容
		/// </summary>
		public object[] GeFileInfo(string path)
		{
			if (!Permissions.Validate(PermissionDefine.SystemAdmin, SystemPermissionType.DataAdmin, CurrentUser)) return null;
			string rpath = MContext.MapPath(path);
			// Returns a two-element array of full mapped paths: immediate subdirectories first,
			// then files.
			string[] dirs=	System.IO.Directory.GetDirectories(rpath);
			string[] files = System.IO.Directory.GetFiles(rpath);
			return new object[] { dirs, files };
		}
		/// <summary>
		/// 设置文件内容
		/// </summary>
		public void SetFile(string fileName,byte[] stream)
		{
			if (!Permissions.Validate(PermissionDefine.SystemAdmin, SystemPermissionType.DataAdmin, CurrentUser)) return;
			string rfp=MContext.MapPath(fileName);
			// Non-null bytes create or overwrite the file, since File.Create truncates. Null
			// deletes the file if it exists.
			if (stream != null)
			{
				System.IO.FileStream s = System.IO.File.Create(rfp);
				s.Write(stream, 0, stream.Length);
				s.Close();
			}
			else
			{
				if (System.IO.File.Exists(rfp))
				{
					System.IO.File.Delete(rfp);
				}
			}
		}
		/// <summary>
		/// 获取文件流
		/// </summary>
		public byte[] GetFileStarem(string fileName)
		{
			if (!Permissions.Validate(PermissionDefine.SystemAdmin, SystemPermissionType.DataAdmin, CurrentUser)) return null;
			return System.IO.File.ReadAllBytes(MContext.MapPath(fileName));
		}
		/// <summary>
		/// 文件夹操作
		/// </summary>
		public void SetFolder(string path,bool create)
		{
			if (!Permissions.Validate(PermissionDefine.SystemAdmin, SystemPermissionType.DataAdmin, CurrentUser)) return;
			path = MContext.MapPath(path);
			if (create)
			{
				if (!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
				}
			}
			else
			{
				if (System.IO.Directory.Exists(path))
				{
					// The delete is recursive and removes everything below the folder.
					System.IO.Directory.Delete(path,true);
				}
			}
		}
		/// <summary>
		/// 压缩文件夹
		/// </summary>
		public void Zip(string filePath)
		{
			if (!Permissions.Validate(PermissionDefine.SystemAdmin, SystemPermissionType.DataAdmin, CurrentUser)) return;
			string fp=MContext.MapPath(filePath);
			// The archive sits beside the source, e.g. "files/a" becomes "files/a.zip". An
			// existing archive is removed first.
			string fd = fp + ".zip";
			if (System.IO.File.Exists(fd))
			{
				System.IO.File.Delete(fd);
			}
			ZipHelper.Compress(fp, fd);
		}
		/// <summary>
		/// 获取站点信息
		/// </summary>
		public Hashtable GetSiteInfo()
		{
			Hashtable ht = new Hashtable();
			List<IStatistic> sts = Statistic.GetStatistic();
			foreach (IStatistic item in sts)
			{
				// Each statistic's title is the key and its HTML text, stripped of markup, the
				// value.
				ht.Add(item.Title(), StringHelper.ClearHtml(item.HtmlText()));
			}
			IStatistic isc = SiteConfig.GetConfig();
			ht.Add(isc.Title(),StringHelper.ClearHtml(isc.HtmlText()));
			System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
			ht.Add("操作系统", Environment.OSVersion.ToString()+"  .NET CLR:"+Environment.Version);			
			ht.Add("服务软件","");
			// Process id, private memory and managed heap, joined by " - ". Sizes are in whole
			// megabytes by integer division, e.g. 2,147,483,648 bytes gives 2048.
			ht.Add("性能", p.Id + " - "+p.PrivateMemorySize64/ 1024/1024 + " - "+GC.GetTotalMemory(false)/1024/1024);
			return ht;
		}
	}
}

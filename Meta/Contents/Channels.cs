/*
 * Serves the channel tree from one cached list of all channels loaded from the data provider,
 * answering lookups, filtered child lists, paths, domains and parent chains by scanning that list.
 * Ids above SidepageChannelFactor stand for sidepages turned into pseudo-channels, and ids above
 * ContentChannelFactor are first reduced by that factor. Each write through ChannelAltering
 * removes the channel cache entry so the next read reloads it. Parameters and sidepages keep their
 * own cache entries, which their altering methods remove before writing.
 */
using System;
using System.Collections.Generic;
using Meta.Passport;
using Meta.Data;
using System.Xml.Serialization;

namespace Meta.Contents {
	/// <summary>
	/// 栏目树
	/// </summary>
	public class Channels {
		/// <summary>
		/// Offsets that place ids in separate ranges: sidepages appear as channel ids above 5000,
		/// and ids above 20000 are mapped back by subtracting 20000.
		/// </summary>
		public static int SidepageChannelFactor=5000;
		public static int ContentChannelFactor=20000;

		public static Channel GetChannel(int channelId) {
			// Example: 25003 becomes 5003, then sidepage 3 is looked up; if no sidepage 3 exists
			// the search falls through to an ordinary channel with id 5003.
			if(channelId>ContentChannelFactor)
				channelId-=ContentChannelFactor;
			if(channelId>SidepageChannelFactor) {
				Sidepage sp=GetSidepage(channelId-SidepageChannelFactor);
				if(sp!=null) {
					return CreateChannelOfSidepage(sp);
				}
			}
			// Linear search of the cached list; null when no channel has this id.
			List<Channel> list=GetChannels();
			foreach(Channel cn in list) {//获取相应的栏目
				if(cn.ChannelId==channelId) {
					list=null;
					return cn;
				}
			}
			list=null;
			return null;
		}

		public static List<Channel> GetChannels() {
			string cacheKey="MCACHE_CHANNELS";
			object cached=MCache.Get(cacheKey);
			List<Channel> list=cached as List<Channel>;
			// On a miss the list is reloaded and each channel's params are loaded before caching,
			// so cached channels already carry them; 720 is passed to MCache as the entry's
			// lifetime.
			if(list==null) {
				list=Meta.Contents.ContentDataProvider.Instance().GetChannels();
				foreach(Channel item in list) {
					item.LoadParams();
				}
				MCache.Insert(cacheKey,list,720);
			}
			return list;
		}

		public static List<Channel> GetChannels(int parentId) {
			List<Channel> list=GetChannels();
			List<Channel> ret=new List<Channel>();
			foreach(Channel cn in list) {
				if(cn.ParentId==parentId)
					ret.Add(cn);
			}
			list=null;
			return ret;
		}

		public static List<Channel> GetChannels(int parentId, int pageIndex, int pageSize, out int count) {
			List<Channel> list=GetChannels();
			List<Channel> ret=new List<Channel>();
			int idx=0;
			// pageIndex is 1-based: page 2 with size 10 keeps the 11th to 20th matching children
			// in list order, while count is set to the total number of matching children.
			int begin=(pageIndex-1)*pageSize;
			int end=begin+pageSize;
			foreach(Channel cn in list) {
				if(cn.ParentId==parentId) {
					if(idx>=begin&&idx<end)
						ret.Add(cn);
					idx++;
				}
			}
			count=idx;
			list=null;
			return ret;
		}

		public static List<Channel> GetChannels(int parentId, DisplayStyle displayStyle) {
			List<Channel> list=GetChannels();
			List<Channel> ret=new List<Channel>();
			foreach(Channel cn in list) {
				if(cn.ParentId==parentId) {
					if(displayStyle==DisplayStyle.None) {
						ret.Add(cn);
						continue;
					}
					// Hidden matches Display 0 and any other non-None style matches Display 1;
					// channels with any other Display value are left out.
					int val=(displayStyle==DisplayStyle.Hidden) ? 0 : 1;
					if(cn.Display!=val)
						continue;
					ret.Add(cn);
				}
			}
			list=null;
			return ret;
		}

		/// <summary>
		/// lowLevel keeps only leaf channels; a parentId of -1 counts every channel as a
		/// descendant, as IsChild shows.
		/// </summary>
		public static List<Channel> GetChannels(int parentId, bool lowLevel) {
			List<Channel> all=GetChannels();
			List<Channel> ret=new List<Channel>();
			foreach(Channel cn in all) {
				if(lowLevel) {
					if(IsLowLevel(cn)&&IsChild(cn,parentId))
						ret.Add(cn);
				} else if(IsChild(cn,parentId)) {
					ret.Add(cn);
				}
			}
			return ret;
		}

		/// <summary>
		/// Same descendant and leaf filtering as above, restricted to one ContentType.
		/// </summary>
		public static List<Channel> GetChannels(int parentId, int contentType, bool lowLevel) {
			List<Channel> all=GetChannels();
			List<Channel> ret=new List<Channel>();
			foreach(Channel cn in all) {
				if(cn.ContentType==contentType) {
					if(lowLevel) {
						if(IsLowLevel(cn)&&IsChild(cn,parentId)) {
							ret.Add(cn);
						}
					} else if(IsChild(cn,parentId)) {
						ret.Add(cn);
					}
				}
			}
			all=null;
			return ret;
		}

		public static List<Channel> GetChannels(int parentId, int contentType, DisplayStyle displayStyle) {
			List<Channel> all=GetChannels();
			List<Channel> ret=new List<Channel>();
			foreach(Channel cn in all) {
				if(cn.ParentId==parentId&&cn.ContentType==contentType&&InDisplayStyle(cn,displayStyle)) {
					ret.Add(cn);
				}
			}
			all=null;
			return ret;
		}

		public static List<Channel> GetChannelsByName(int parentId,string name) {
			// Searches all descendants, not only direct children, comparing ChannelCode
			// case-insensitively under the current culture.
			List<Channel> list=GetChannels(parentId,false);
			List<Channel> ret=new List<Channel>();
			foreach(Channel cn in list) {
				if(cn.ChannelCode.Equals(name,StringComparison.CurrentCultureIgnoreCase))
					ret.Add(cn);
			}
			list=null;
			return ret;
		}

		public static bool IsChild(Channel cn, int parentId) {
			// -1 acts as the root marker: asking for descendants of -1 accepts any channel.
			if(parentId==-1||cn.ParentId==parentId)
				return true;
			int pid=cn.ParentId;
			// Walks up the parent chain through GetChannel until it reaches -1 or meets parentId.
			while(pid!=-1) {
				pid=GetChannel(pid).ParentId;
				if(pid==parentId)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A leaf is a channel that no other channel in the cached list names as its parent.
		/// </summary>
		private static bool IsLowLevel(Channel cn) {
			List<Channel> all=GetChannels();
			try {
				foreach(Channel child in all) {
					if(child.ParentId==cn.ChannelId)
						return false;
				}
				return true;
			} finally {
				all=null;
			}
		}

		private static bool InDisplayStyle(Channel cn, DisplayStyle displayStyle) {
			if(displayStyle==DisplayStyle.None)
				return true;
			if(displayStyle==DisplayStyle.Hidden)
				return cn.Display==0;
			return cn.Display==1;
		}

		public static Channel ChannelAltering(Channel cn,ActionType action) {
			if(action==ActionType.Add) {
				List<Channel> list=GetChannels(cn.ParentId);
				// A new channel goes after the last sibling in list order: that sibling's
				// SortOrder plus one, or 0 with no siblings; e.g. a last sibling at 4 gives 5.
				int maxId=0;
				if(list.Count>0) {
					maxId=list[list.Count-1].SortOrder+1;
				}
				cn.SortOrder=maxId;
			}
			// The channel returned by the provider replaces cn, so the administrator grant below
			// uses that channel's ChannelId.
			cn=Meta.Contents.ContentDataProvider.Instance().ChannelAltering(cn,action);
			if(action==ActionType.Add) {//新增栏目时，赋予administrator角色对该栏目的允许的维护权限
				// Each role named administrator, in any letter case, gets every content operate
				// allowed on the new channel.
				List<Meta.Passport.Role> list=Meta.Passport.Roles.GetRoles();
				foreach(Meta.Passport.Role role in list) {
					if(role.RoleName.ToLower()=="administrator")
						SetPermission(role,cn);
				}
			}
			// Removing the cache entry here makes every later GetChannels call reload from the
			// provider.
			MCache.Remove("MCACHE_CHANNELS");//清除栏目缓存
			return cn;
		}

		/// <summary>
		/// Reads the role's stored permission for the channel, turns on every operate from
		/// ContentPermissionType, keeps the bits already set, and writes it back.
		/// </summary>
		public static void SetPermission(Meta.Passport.Role r,Channel cn) {
			Meta.Passport.Permission prmn=Meta.Passport.Permissions.GetPermission(cn.ChannelId,r.RoleId);
			Meta.Passport.PermissionSet ps=new PermissionSet(prmn.AllowString);
			List<Meta.Passport.Operate> operates=new ContentPermissionType().GetOperates();
			foreach(Meta.Passport.Operate op in operates)
				ps.Set(op.Id,true);
			prmn.AllowString=ps.AllowString();
			Meta.Passport.Permissions.Update(prmn);
		}

		/// <summary>
		/// Sets the sort value directly and saves; no sibling is renumbered.
		/// </summary>
		public static void ChanageSortOrder(int channelId, int id) {
			Channel cn=GetChannel(channelId);
			cn.SortOrder=id;
			ChannelAltering(cn,ActionType.Update);
		}

		/// <summary>
		/// 修改栏目的排序
		/// </summary>
		/// <param name="channelId"></param>
		/// <param name="moveUp">向上移位(向前移位)</param>
		public static void ChanageSortOrder(int channelId, bool moveUp) {
			Channel cn=GetChannel(channelId);
			if(cn==null)//栏目不存在
				return;
			List<Channel> list=GetChannels(cn.ParentId);
			int index=0;
			Channel mid=null;//换到相邻栏目的ID
			for(int i=0;i<list.Count;i++) {
				if(channelId==list[i].ChannelId) {
					index=i; break;
				}
			}
			// A channel already first (moving up) or last (moving down) among its siblings is left
			// as it is.
			if(moveUp) {
				if(index==0)
					return;
				mid=list[index-1];
			} else {
				if(index==list.Count-1)
					return;
				mid=list[index+1];
			}
			// Swaps SortOrder with the neighbouring sibling and saves both; each save clears the
			// channel cache.
			int temp=cn.SortOrder;
			cn.SortOrder=mid.SortOrder;
			mid.SortOrder=temp;
			ChannelAltering(cn,ActionType.Update);
			ChannelAltering(mid,ActionType.Update);
			list=null;cn=null;mid=null;
		}

		/// <summary>
		/// Builds a path from ChannelCode values, root first: channel "news" under "site" gives
		/// /site/news; ancestors with empty codes are skipped, but the starting channel's code is
		/// always included.
		/// </summary>
		public static string ChannelPath(Channel cn) {
			List<string> paths=new List<string>();
			paths.Add(cn.ChannelCode);
			Channel a=cn;
			while(a!=null&&a.ParentId>-1) {
				a=GetChannel(a.ParentId);
				if(a!=null&&(!string.IsNullOrEmpty(a.ChannelCode)))
					paths.Add(a.ChannelCode);
			}
			string path="";
			for(int i=0;i<paths.Count;i++)
				path="/"+paths[i]+path;
			return path;
		}

		public static string DomainChannelPath(Channel cn) {
			// UrlStyle above 0 returns the channel's own FormatUrl unchanged.
			if(cn.UrlStyle>0)
				return cn.FormatUrl;
			List<string> paths=new List<string>();
			if(!string.IsNullOrEmpty(cn.ChannelCode))
				paths.Add(cn.ChannelCode);
			Channel a=cn;
			// Codes are gathered upward until the parent id is 0 or less, or until an ancestor
			// with UrlStyle 2 or more is reached; that ancestor's code is not added.
			while(a!=null&&a.ParentId>0&&a.UrlStyle<2) {
				a=GetChannel(a.ParentId);
				if(a!=null&&a.UrlStyle<2&&(!string.IsNullOrEmpty(a.ChannelCode)))
					paths.Add(a.ChannelCode);
			}
			a=null;
			string path="";
			for(int i=0;i<paths.Count;i++)
				path="/"+paths[i]+path;
			paths=null;
			return path;
		}

		public static string GetDomain(Channel cn) {
			// The channel itself, or else its nearest ancestor with UrlStyle above 1, supplies the
			// domain from NavigateUrl; otherwise the site URL from SiteConfig is used.
			if(cn.UrlStyle>1)
				return cn.NavigateUrl;
			Channel parent=cn;
			while(parent!=null&&parent.ParentId>-1) {
				parent=GetChannel(parent.ParentId);
				if(parent!=null&&parent.UrlStyle>1)
					return parent.NavigateUrl;
			}
			return SiteConfig.GetConfig().SiteUrl;
		}

		/// <summary>
		/// Joins ancestor ids root first and appends the channel's own id when self is true; an
		/// empty separator falls back to a comma, e.g. 1,4,9.
		/// </summary>
		public static string GetPathIdString(Channel cn, bool self, string separator) {
			Channel[] cns=GetParentList(cn);
			string path="";
			string s=string.IsNullOrEmpty(separator) ? "," : separator;
			foreach(Channel c in cns) {
				if(path.Length>0)
					path+=s;
				path+=c.ChannelId.ToString();
			}
			if(self) {
				if(path.Length>0)
					path+=s;
				path+=cn.ChannelId.ToString();
			}
			return path;
		}

		public static Channel[] GetParentList(Channel cn) {
			Channel ctemp=cn;
			if(ctemp==null)
				return new Channel[0];
			// Collects ancestors nearest first, then reverses them so the result runs from the
			// root down; an exception during the walk is swallowed and the ancestors found so far
			// are returned.
			List<Channel> list=new List<Channel>();
			try {
				while(ctemp.ParentId!=-1) {
					ctemp=GetChannel(ctemp.ParentId);
					if(ctemp!=null)
						list.Add(ctemp);
				}
			} catch { }
			Channel[] ret=new Channel[list.Count];
			int n=list.Count-1;
			for(int i=n;i>-1;i--) {
				ret[n-i]=list[i];
			}
			list=null;
			return ret;
		}

		#region 栏目参数

		public static ChannelParameter GetParameter(int channelId, string paramCode) {
			// Each channel id and parameter code pair is cached under its own key.
			string key=string.Format("MCACHE_CHANNELPARAMETER-{0}-{1}",channelId,paramCode);
			ChannelParameter cp=MCache.Get(key) as ChannelParameter;
			if(cp==null) {
				cp=Meta.Contents.ContentDataProvider.Instance().GetParameter(channelId,paramCode);
				MCache.Insert(key,cp);
			}
			return cp;
		}

		public static List<ChannelParameter> GetParams(int channelId) {
			// Parameters of all channels are loaded under one key, requested from the provider
			// with -1, and filtered here by channelId.
			string key=string.Format("MCACHE_CHANNELPARAMETER");
			List<ChannelParameter> list=MCache.Get(key) as List<ChannelParameter>;
			if(list==null) {
				list=Meta.Contents.ContentDataProvider.Instance().GetParams(-1);
				MCache.Insert(key,list);
			}
			List<ChannelParameter> ret=new List<ChannelParameter>();
			foreach(ChannelParameter item in list) {
				if(item.ChannelId==channelId)
					ret.Add(item);
			}
			return ret;
		}

		public static void ParameterAltering(ChannelParameter param, ActionType action) {
			// Clears the shared list and the per-channel and per-id keys that share its prefix,
			// before the write reaches the provider.
			MCache.Remove("MCACHE_CHANNELPARAMETER");
			MCache.RemoveByPattern("MCACHE_CHANNELPARAMETER.*");
			ContentDataProvider.Instance().ParameterAltering(param,action);
		}

		public static ChannelParameter GetParameter(int paramId) {
			string key=string.Format("MCACHE_CHANNELPARAMETER-{0}",paramId);
			ChannelParameter cp=MCache.Get(key) as ChannelParameter;
			if(cp==null) {
				cp=Meta.Contents.ContentDataProvider.Instance().GetParameter(paramId);
				MCache.Insert(key,cp);
			}
			return cp;
		}
		#endregion

		#region 独立页面
		public static Channel CreateChannelOfSidepage(Sidepage sp) {
			Channel cn=new Channel();
			cn.ChannelTemplate=sp.Template;
			cn.ContentTemplate=sp.Template;
			cn.ContentType=sp.ContentType;
			cn.ChannelPage=sp.FileName;
			cn.ChannelName=sp.Name;
			// The pseudo-channel id is the page id plus SidepageChannelFactor, e.g. page 12
			// becomes 5012, the offset GetChannel removes; the page template serves as both
			// channel and content template, and the code is empty.
			cn.ChannelId=SidepageChannelFactor+sp.PageId;
			cn.ChannelCode="";
			cn.PageId=sp.PageId;
			cn.OnlyIndex=true;
			return cn;
		}

		private static string sidepagekey="MCACHE_SIDEPAGES";
		public static List<Sidepage> GetSidepages() {
			List<Sidepage> ret=MCache.Get(sidepagekey) as List<Sidepage>;
			if(ret==null) {
				ret=Meta.Contents.ContentDataProvider.Instance().GetSidepages();
				MCache.Insert(sidepagekey,ret);
			}
			return ret;
		}

		public static Sidepage GetSidepage(int pageID) {
			List<Sidepage> list=GetSidepages();
			foreach(Sidepage item in list) {
				if(item.PageId==pageID)
					return item;
			}
			return null;
		}

		public static void SidepageAltering(Sidepage page, ActionType action) {
			// The sidepage cache entry is removed before the provider write, so the next
			// GetSidepages reloads.
			MCache.RemoveByPattern(sidepagekey);
			ContentDataProvider.Instance().SidepageAltering(page,action);
		}
		#endregion

		#region 栏目绑定信息管理
		private static string childcontentKey="MCACHE_CHILDCONTENT";

		public static void ChildContentAccess(ChildContent cnct, ActionType action) {
			// These child-content reads go straight to the provider with no caching, and none of
			// them read the key cleared here.
			MCache.RemoveByPattern(childcontentKey);
			ContentDataProvider.Instance().ChildContentAccess(cnct,action);
		}

		public static List<ChildContent> GetChildContents(int channelId) {
			return ContentDataProvider.Instance().GetChildContents(channelId);
		}

		public static ChildContent GetChildContent(int channelId) {
			return ContentDataProvider.Instance().GetChildContent(channelId);
		}

		public static ChildContent GetChildContent(int id, bool child) {
			return ContentDataProvider.Instance().GetChildContent(id,child);
		}
		#endregion

		public static List<Sort> SortBy(string sortby, string contentType, int channelid, int sortid, int count, params string[] orders) {
			return ContentDataProvider.Instance().SortBy(sortby,contentType,channelid,sortid,count,orders);
		}
	}
}

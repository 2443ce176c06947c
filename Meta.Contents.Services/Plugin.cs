/*
 * Exposes listing and editing of plugin messages, gated by a permission id built from the msggroup
 * dictionary type's ID plus PermissionDefine.EnumFactor and checked against the message group.
 * Stored messages are copied into MsgData by property name for callers.
 */
using System.Collections.Generic;
using Meta.Contents.Common;
using Meta.Data;
using Meta.Passport;
using Meta.Plugin;

namespace Meta.Contents.Services
{ 
	public class Plugin:Service
	{
		/// <summary>
		/// 获取消息
		/// </summary>
		public ObjectSet GetMessages(int groupId, int display, int state,
			string word, int pageIndex, int pageSize)
		{
			EnumType et=Dictionarys.GetDDType("msggroup");
			// Without permission an empty set is returned rather than an error.
			if (Permissions.Validate(et.ID+PermissionDefine.EnumFactor, groupId, CurrentUser))
			{
				ObjectSet os = Meta.Plugin.MessageAccess.GetMessages(groupId, display, state,
					word, pageIndex, pageSize, "");
				ObjectSet ret = new ObjectSet();
				ret.TotalCount = os.TotalCount;
				MsgData md;
				foreach (Message msg in os.List)
				{
					md = new MsgData();
					this.Copy(msg, md);
					ret.List.Add(md);
				}
				return ret;
			}
			return new ObjectSet();
		}
		/// <summary>
		/// 设置消息
		/// </summary>
		public void SetMsg(MsgData data,bool up)
		{
			EnumType et = Dictionarys.GetDDType("msggroup");
			if (Permissions.Validate(et.ID + PermissionDefine.EnumFactor, data.GroupId, CurrentUser))
			{
				Message n = new Message();
				this.Copy(data, n);
				// up selects Update, while false deletes the message built from data. Without
				// permission, MException is thrown.
				Meta.Plugin.MessageAccess.Access(n, up?ActionType.Update: ActionType.Delete);
				return;
			}
			throw new MException("没权限");
		}
	}
}

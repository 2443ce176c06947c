/*
 * Tracks one content item's progress through a multi-role approval flow: which flow applies, which
 * role must act next and when it last changed. The content, the flow definition and the recorded
 * approval decisions are each loaded on first access and then reused for the life of the object.
 * Create builds an instance from a content item and its channel's flow. Each Approve call stores a
 * decision record, moves to the flow's next role and either updates or deletes the persisted
 * instance.
 */
using System;
using System.Collections.Generic;
using Meta.Passport;
using Meta.Data;

namespace Meta.Contents
{
	/// <summary>
	/// 审核流实例
	/// </summary>
	public class AppflowInstance
	{
		private Guid contentId;
		private string contenttype;
		private int flowId;
		/// <summary>
		/// Starts at -1 until Create sets it to the flow's start role.
		/// </summary>
		private int roleId=-1;
		private DateTime lasttime = DateTime.Now ;
		private Content content;
		private Appflow flow;
		
		private List<AppflowData> appData;
		
		public Guid ContentId
		{
			get
			{
				return contentId;
			}
			set
			{
				contentId = value;
			}
		}
		
		public string ContentType
		{
			get
			{
				return contenttype;
			}
			set
			{
				contenttype = value;
			}
		}
		
		public int FlowId
		{
			get
			{
				return flowId;
			}
			set
			{
				flowId = value;
			}
		}
		
		public DateTime  Lasttime
		{
			get
			{
				return lasttime;
			}
			set
			{
				lasttime = value;
			}
		}
		
		
		public int  RoleId
		{
			get
			{
				return roleId;
			}
			set
			{
				roleId = value;
			}
		}
		
		/// <summary>
		/// 内容
		/// </summary>
		public Content Content
		{
			get{
				// Loads once per instance; later reads return the same object even if the stored
				// content changes.
				if(content == null)
				{
					content = Accessor.GetContent(contenttype ,contentId );
					if(content == null)
					{
						// When the lookup finds nothing, a placeholder Prototype is cached in
						// place of the content, so this property never returns null.
						content = new Prototype();
						content.Subject  ="内容不存在";
					}
				}
				return content;
			}
		}
		
		/// <summary>
		/// 审核流
		/// </summary>
		public Appflow Flow
		{
			get
			{
				if(flow==null)
				{
					flow = Approvals.GetAppflow(flowId);
				}
				return flow;
			}
		}
		
		/// <summary>
		///  审核数据
		/// </summary>
		public List<AppflowData> ApprovalData
		{
			get
			{
				// The list is loaded once; decisions stored later by Approve are not added to this
				// cached list.
				if(appData == null)
				{
					appData = Approvals.GetAppflowData(contentId);
				}
				return appData;
			}
		}
		
		public List<Activity> Activities
		{
			get
			{
				List<Activity> list =  new List<Activity>();
				int index = 0;
				// Pairs roles with decisions by position: with 3 roles and 2 stored decisions, the
				// first two activities are marked completed, and the third is returned without a
				// decision.
				foreach(Role r in this.Flow.RoleList )
				{
					Activity a = new Activity(r);
					if(index < this.ApprovalData.Count)
					{
						a.Completed = true;
						a.UserData = this.ApprovalData[index];
					}
					index ++;
					list.Add(a);
				}
				return list;
			}
		}

		
		/// <summary>
		/// 創建一個审核流实例
		/// </summary>
		/// <param name="ct"></param>
		/// <returns></returns>
		public static AppflowInstance Create(Content ct)
		{
			AppflowInstance flow = new AppflowInstance();
			flow.contentId = ct.ContentId;
			flow.contenttype = ct.ContentType;
			// FlowId has to be set before the next line, because reading Flow loads the flow by
			// FlowId and then keeps it.
			flow.FlowId = ct.Channel.Approval;
			flow.RoleId  = flow.Flow.StartRole() ;
			return flow;
		}
		
		public void Approve(bool agree , string comment)
		{
			ApprovalflowDataProvider provider = ApprovalflowDataProvider.Instance();
			// The new decision record is stamped with the signed-in user's id.
			AppflowData appData = new AppflowData();
			appData.ContentId = this.contentId;
			appData.ContentType = this.contenttype;
			appData.UserId = Users.CurrentUser.UserId;
			appData.Comments = comment;
			appData.Approved = agree;
			provider.CreateAppflowData( appData );
			// NextRole returns a negative value when no role follows, which the check below treats
			// as the end of the flow.
			roleId = Flow.NextRole( this.roleId );
			// Lasttime is set before the instance is persisted so the stored row carries the time
			// of this decision.
			lasttime = DateTime.Now;
			// A rejection or the end of the flow removes the persisted instance; otherwise the new
			// role and time are saved.
			if(!agree || roleId < 0)
				provider.UpdateAppflowInstance( this , Meta.Data.ActionType.Delete  );
			else
				provider.UpdateAppflowInstance( this , Meta.Data.ActionType.Update  );
		}
		
		/// <summary>
		/// Records a decision with a fixed administrator comment and always deletes the persisted
		/// instance, whatever the flow's next role is.
		/// </summary>
		public void Approve(bool agree)
		{
			ApprovalflowDataProvider provider = ApprovalflowDataProvider.Instance();
			AppflowData appData = new AppflowData();
			appData.ContentId = this.contentId;
			appData.ContentType = this.contenttype;
			appData.UserId = Users.CurrentUser.UserId;
			appData.Comments = "管理员审核";
			appData.Approved = agree;
			provider.CreateAppflowData( appData );
			roleId = Flow.NextRole( this.roleId );
			lasttime = DateTime.Now;
			provider.UpdateAppflowInstance( this , Meta.Data.ActionType.Delete  );
			
		}
	}
}

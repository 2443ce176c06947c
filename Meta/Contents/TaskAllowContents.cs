/*
 * Generates the static page for each content in turn, and adds contents with an empty PageUrl to
 * the search index. Those contents also collect their channel and its ancestors, deduplicated by
 * id. When the list flag is set, each collected channel page is regenerated once, after all
 * content pages. Progress returns the status text that Target overwrites as it runs.
 */
using System;
using System.Collections.Generic;

using Meta;
using Meta.Generating;
using Meta.Tasking;
namespace Meta.Contents
{
	/// <summary>
	/// 生成内容页面的任务
	/// </summary>
	public class TaskAllowContents : IAsyncTask
	{
		
		private List<Content> _contents;
		private bool _buildList;
		private bool newb;
		private string progress="";
		
		public TaskAllowContents(List<Content> contents,bool buildList)
		{
			_contents = contents;
			_buildList = buildList;
			// The two-argument form always passes true to GeneratContent.
			newb = true;
		}
		
		public TaskAllowContents(List<Content> contents,bool buildList,bool n)
		{
			_contents = contents;
			_buildList = buildList;
			newb = n;
		}

		/// <summary>
		/// 进度
		/// </summary>
		/// <returns></returns>
		public string Progress()
		{
			return progress;
		}
		
		/// <summary>
		/// 生成任务
		/// </summary>
		public void Target()
		{			
			List<Channel> lts = new List<Channel>();
			foreach(Content c in _contents)
			{
				Channel cn = Channels.GetChannel( c.ChannelId );

				if(string.IsNullOrEmpty(c.PageUrl)){// 生成相关列表
					List<Channel> lp = GetPs(cn);
					foreach(Channel cf in lp)
					{
						if(!InList(lts,cf))
							lts.Add( cf );
					}
				}
				bool nb = string.IsNullOrEmpty( c.PageUrl );
				// 頁面
				progress = "生成"+cn.ChannelName+"-"+c.Subject+"...";
				GeneratHtml.GeneratContent( c ,cn,newb);
				if( nb )SearchIndexs.IndexContent( c );
				
			}

			if( _buildList)
			{// 生成
				progress = "生成相关列表...";
				foreach(Channel dl in lts)
				{
					GeneratHtml.GeneratChannelPage(dl);
				}
			}
			progress = "任务已完成";
		}

		private List<Channel> GetPs(Channel cn)
		{
			List<Channel> cp = new List<Channel>();
			cp.Add( cn );
			Channel csp = cn;
			// Stops at a root (ParentId 0 or less) or at a missing parent. For example, channel 5
			// under 2 under a root gives [5, 2].
			while(csp!=null && csp.ParentId > 0){
				csp = Channels.GetChannel( csp.ParentId );
				if(csp!=null)
					cp.Add( csp );
			}				
			return cp;
		}
		
		private bool InList(List<Channel> list ,Channel cn)
		{
			foreach(Channel cs in list){
				// Compares by ChannelId, so two objects for the same channel count as one.
				if(cs.ChannelId == cn.ChannelId)
					return true;
			}
			return false;
		}
		
	}	
}

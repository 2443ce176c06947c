/*
 * Runs as an async task that generates the HTML page of each content in the given list, setting a
 * progress text before each one. A failure on one item is logged and the loop goes on. Afterwards
 * the list entries are cleared and a completion message is set.
 */
using System;
using System.Collections.Generic;
using Meta.Tasking;

namespace Meta.Contents {
	public class TaskChildGeneratContents:IAsyncTask {
		private List<object> contents;
		private string progress="";

		public TaskChildGeneratContents(List<object> cts) {
			this.contents=cts;
		}

		public string Progress() {
			return progress;
		}

		public void Target() {
			try {
				Channel channel=null;
				// Each element is cast to Content; one that is not a Content throws out of the
				// loop into the outer handler.
				foreach(Content ct in this.contents) {
					channel=ct.Channel;
					try {
						progress="生成"+ct.Channel.ChannelName+"-"+ct.Subject+"["+ct.Dateline.ToString("d")+"]";
						GeneratHtml.GeneratContent(ct,channel,false);
					} catch(Exception ex) {
						Meta.Diagnostics.Log.WriteError(DateTime.Now+" 生成["+channel.ChannelName+"-"+ct.Subject+"] 时,"+ex.ToString());
					}
				}
				// The list is the caller's own object, so clearing its entries empties them for
				// the caller too.
				for(int i=0;i<this.contents.Count;i++)
					this.contents[i]=null;
				contents=null;
				progress="内容更新任务已完成";
			} catch(Exception ex) {
				Meta.Diagnostics.Log.WriteError(DateTime.Now+"\r\n 更新页面时\r\n"+ex.ToString());
			}
		}
	}
}

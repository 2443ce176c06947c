/*
 * Provides static access to comments with caching in front of the content data provider. Access
 * passes each create, update or delete through the plug-in chain, adjusts the author's score,
 * clears cached comment entries and only then writes through the provider. The GetComments
 * overloads narrow down to three provider queries: by content, by user and by group. Each result
 * page is cached under a key built from all of its arguments. Content pages get a running
 * "listindex" number on each comment before they are cached.
 */
using System;
using System.Collections.Generic;

using Meta.Passport;

namespace Meta.Contents
{
	/// <summary>
	/// 评论方法
	/// </summary>
	public class Comments
	{		
		
		public static int Access(Comment comment , Meta.Data.ActionType action )
		{
			// Plug-ins see the comment and the action before the score change and the data write.
			PlugContext context = new PlugContext( typeof(Comments) , "Access" ) ;			
			context.OwnerData = comment;
			context.State["ActionType"] = action;
			PlugProc.Instance().Call( context );
			if( action == Meta.Data.ActionType.Create )
			{
				// Creating a comment awards a comment score to its author; deleting one calls the
				// same scoring with the extra true flag.
				ContentScore.SetScore(comment.UserId, comment.ContentType, ScoreType.Comment, "评论:"+comment.Subject );
			}
			else if(action == Meta.Data.ActionType.Delete )
			{
				ContentScore.SetScore(comment.UserId, comment.ContentType, ScoreType.Comment, "删除:"+comment.Subject ,true);
			}
			// The format string has no placeholder, so the content id is not used and every key
			// matching "comments.*" is removed.
			MCache.RemoveByPattern(string.Format("comments.*" , comment.ContentId ));
			// The provider's result is returned only after the cache entries have been cleared.
			return ContentDataProvider.Instance().CommentAltering(comment,action );
		}
				
		public static Comment GetComment(int id)
		{
			// Single comments are cached under "comments-<id>"; the page keys below add more
			// dash-separated parts.
			string key = string.Format("comments-{0}" , id );
			Comment comment = MCache.Get( key ) as Comment;
			if(comment == null)
			{
				comment = ContentDataProvider.Instance().GetComment( id );
				MCache.Insert(key , comment );
			}
			return comment;
		}		
		
		public static List<Comment> GetChilds(int parentId)
		{
			// -1 is passed as the state when the caller gives none.
			return GetChilds(parentId ,-1);
		}
		
		public static List<Comment> GetChilds(int parentId,int state)
		{
			return ContentDataProvider.Instance().GetCommentChilds(parentId ,state );
		}
		
		public static Meta.Data.ObjectSet GetComments(Guid contentId,int pageIndex , int pageSize)
		{
			return GetComments(contentId ,pageIndex  , pageSize,false);
		}
		
		public static Meta.Data.ObjectSet GetComments(Guid contentId,int pageIndex , int pageSize , bool desc)
		{
			return GetComments(contentId,-1,pageIndex,pageSize,desc);
		}
		public static Meta.Data.ObjectSet GetComments(Guid contentId,int state ,int pageIndex , int pageSize , bool desc)
		{
			return GetComments(contentId ,null  , state,pageIndex,pageSize,desc);
		}
		
		public static Meta.Data.ObjectSet GetComments(Guid contentId ,int[] type , int state , int pageIndex , int pageSize , bool desc)
		{
			
			// Type ids are joined with "+", so [1,3] gives "...-1+3-..." and null gives an empty
			// part, keeping different filters under different keys.
			string key = string.Format("comments-{0}-{1}-{2}-{3}-{4}-{5}", contentId,type == null ? "" : StringHelper.Join("+",type) , state , pageIndex  , pageSize , desc );
			
			Meta.Data.ObjectSet os =  MCache.Get(key ) as Meta.Data.ObjectSet;
			if(os==null){
				os =  ContentDataProvider.Instance().GetComments(contentId ,type, state , pageIndex , pageSize , desc );
				// With pageIndex 2 and pageSize 10, numbering starts at 11 and runs to 20 in
				// ascending order.
				int l  = ( pageIndex - 1 ) * pageSize +1;
				if(desc)
					l = os.TotalCount - l +1;
				foreach(Comment c in os.List)
				{
					c["listindex"] = l.ToString();
					if( desc )
					{
						l--;
					}
					else
					{
						l++;
					}
				}
				// The numbers are stored on the comments before caching, so later cache hits
				// return the same numbering.
				MCache.Insert(key ,os );
			}
			return os;
		}
		
		public static Meta.Data.ObjectSet GetComments(int userId , int pageIndex , int pageSize)
		{
			return GetComments(userId,pageIndex ,pageSize , false);
		}
		
		public static Meta.Data.ObjectSet GetComments(int userId , int pageIndex , int pageSize , bool desc)
		{
			return GetComments(null ,userId , pageIndex , pageSize , desc );
		}
		
		public static Meta.Data.ObjectSet GetComments(int[] type , int userId,int pageIndex , int pageSize , bool desc)
		{
			string key = string.Format("comments-user-{0}-{1}-{2}-{3}-{4}" , type == null ? "" : StringHelper.Join("+",type),userId,pageIndex,pageSize , desc );
			Meta.Data.ObjectSet os =  MCache.Get(key ) as Meta.Data.ObjectSet;
			if(os==null){
				os = ContentDataProvider.Instance().GetComments( type , userId , pageIndex , pageSize , desc );
				MCache.Insert(key ,os );
			}	
			return os;
		}
		
		public static int GetAvePollByContent(Guid contentId , int index)
		{
			// Only the first 50 comments in ascending order are averaged.
			Meta.Data.ObjectSet os = GetComments(contentId ,1,50);
			int count = os.TotalCount > 50 ? 50 : os.TotalCount;
			if(count == 0)
				return 0;
			int totalPoll = 0;
			foreach(Comment c in os.List)
			{
				// Each comment's value under the given index key is parsed, with unparsable values
				// counted as 0.
				totalPoll += TypeParse.ToInt( c.Pv( index.ToString() ) , 0 );
			}
			// Integer division: values 4, 5 and 5 give 14 / 3 = 4.
			return totalPoll / count ;
		}
		
		
		public static Meta.Data.ObjectSet GetComments(Guid contentId , int type , int groupId , int pageIndex , int pageSize , string so )
		{
			// Group queries use their own key prefix, so they never collide with the per-content
			// page keys.
			string key = string.Format("comments-group-{0}-{1}-{2}-{3}-{4}-{5}" , contentId.ToString() ,  type , groupId , pageIndex , pageSize , so );
			Meta.Data.ObjectSet os =  MCache.Get(key ) as Meta.Data.ObjectSet;
			if(os==null){
				os = ContentDataProvider.Instance().GetComments(contentId ,type, groupId , pageIndex , pageSize ,  so );
				MCache.Insert(key ,os);
			}
			return os;
		}
	}
}

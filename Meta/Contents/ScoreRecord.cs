/*
 * Carries one entry of a user's score history, namely who, which score name, what kind of action,
 * the amount and a note, for the scoring code to record.
 */
using System;
namespace Meta.Contents
{
	/// <summary>
	/// 用户积分记录
	/// </summary>
	public class ScoreRecord
	{
		private int userId;
		private string name;
		private ScoreAction action;
		private decimal val;
		private string comment;
		/// <summary>
		/// Defaults to the time the record object is created, unless a caller sets another date.
		/// </summary>
		private DateTime recordDate=System.DateTime.Now;

		/// <summary>
		/// 用户Id
		/// </summary>
		public int UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}			
		}
		
		public System.DateTime RecordDate
		{
			get
			{
				return recordDate;
			}
			set
			{
				recordDate = value;
			}			
		}
		/// <summary>
		/// 积分名称
		/// </summary>
		/// <remarks>如：金币</remarks>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		
		/// <summary>
		/// 积分行为方式
		/// </summary>
		public Meta.Contents.ScoreAction ScoreAction
		{
			get
			{
				return action;
			}
			set
			{
				action = value;
			}
		}
		
		/// <summary>
		/// 积分
		/// </summary>
		public decimal ScoreValue
		{
			get
			{
				return val;
			}
			set
			{
				val = value;
			}
		}
		
		/// <summary>
		/// 积分说明
		/// </summary>
		public string Comment
		{
			get
			{
				return comment;
			}
			set
			{
				comment = value;
			}
		}
	}
}

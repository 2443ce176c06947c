using System;

namespace Meta.Contents
{
    /// <summary>
    /// 相关内容实体类
    /// </summary>
    public class Relate
    {
        /// <summary>
        /// Pairs a content item with one related item; each pair links one way only.
        /// </summary>
        private Guid contentId;
		/// <summary>
		/// 对应内容ID
		/// </summary>
		public Guid ContentId
		{
			get{ return contentId;}
			set{ contentId = value;}
		}
		private Guid relateId;
		/// <summary>
		/// 相关内容id
		/// </summary>
		public Guid RelateId
		{
			get{ return relateId;}
			set{ relateId = value;}
		}
    }
}

namespace Meta.Contents
{
	/// <summary>
	/// 定义关键词实体
	/// </summary>
	public class ContentTag
	{
		/// <summary>
		/// 关键词Id
		/// </summary>
		private int id;
		/// <summary>
		/// 关键词
		/// </summary>
		private string word;
		/// <summary>
		/// 关键词权重
		/// </summary>
		private int weight;
		/// <summary>
		/// 关键词调用次数
		/// </summary>
		private int hits;

		#region 属性

		/// <summary>
		/// 关键词Id
		/// </summary>
		public int Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		/// <summary>
		/// 关键词
		/// </summary>
		public string Word
		{
			get { return this.word; }
			set { this.word = value; }
		}

		/// <summary>
		/// 关键词权重
		/// </summary>
		public int Weight
		{
			get { return this.weight; }
			set { this.weight = value; }
		}

		/// <summary>
		/// 关键词调用次数
		/// </summary>
		public int Hits
		{
			get { return this.hits; }
			set { this.hits = value; }
		}

		/// <summary>
		/// Read-only alias of Word; setting Word changes Name too.
		/// </summary>
		public string Name
		{
			get
			{
				return this.word;
			}
		}

		#endregion
	}
}

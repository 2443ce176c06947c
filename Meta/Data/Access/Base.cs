/*
 * Base holds a SqlConnection and a SqlDataAdapter for derived data-access classes. The connection
 * is either built from Meta.Data.Settings.ConnectionString or taken from the caller, and Dispose
 * releases both objects. Each instance also gets a sequence number from a counter shared by all
 * instances.
 */
using System;
using System.Data.SqlClient;

namespace Meta.Data.Access
{

	/// <summary>
	/// 所有access类的基类,初始化数据连接的一些参数
	/// </summary>
	public class Base: IDisposable
	{
		private static int count;
		/// <summary>
		/// Interlocked.Increment keeps the numbering atomic across threads, so the first instance
		/// gets 1 and no two instances share a number.
		/// </summary>
		protected readonly int thisIndex = System.Threading.Interlocked.Increment(ref count);
		protected SqlDataAdapter dataAdapter;
		protected SqlConnection dataConnection;
		
		/// <summary>
		/// 使用默认数据
		/// </summary>
		public Base()
		{
			dataConnection = new SqlConnection(
				Meta.Data.Settings.ConnectionString);
			dataAdapter=new SqlDataAdapter();
		}

		/// <summary>
		/// 使用指定连接
		/// </summary>
		/// <param name="conn">传入的连接</param>
		public Base(SqlConnection conn)
		{
			// Dispose(true) disposes this connection too, so it ends when this object is disposed
			// even though the caller created it.
			dataConnection=conn;
			dataAdapter= new SqlDataAdapter();
		}

		#region IDisposable 成员
		/// <summary>
		/// Implement IDisposable interface
		/// </summary>
		public void Dispose()
		{
			Dispose(true);//go throw the release sourcess process
			GC.SuppressFinalize(true);// skip the finalize process of GC 
		}

		/// <summary>
		/// if 'disposing' is true , resorces will release
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if(!disposing) return ;
			if(dataAdapter != null)  dataAdapter.Dispose();
			if(dataConnection != null) dataConnection.Dispose() ; 
		}
	
		#endregion

	}

}

using System;
namespace Meta.Diagnostics
{
	/// <summary>
	/// 内存监控
	/// </summary>
	public class MemoryCounter : SimpleCounter
	{
        /*
        *  Pages input / sec and Pages output / sec occur when the system is swapping pages in and out of memory. 
        *  When these two counters are near zero, the server is not excessively swapping pages. 
        *  If a server's pages per second rate averages over 2000 under a load, increasing memory should significantly 
        *  increase performance. 
        */
		#region Fields
		//页面错误\秒    该监视器捕获了每秒页面错误总数。 

		/// <summary>
		/// 页面错误\秒    该监视器捕获了每秒页面错误总数。
		/// </summary>
		public const string Counter_Page_Faults_sec = "Page Faults/sec";

		/// <summary>
		/// 可用的字节数  该监视器捕获了当前可用的内存总数。该值反映的是该机器上的可用物理内存。
		/// </summary>
		public const string Counter_Available_Bytes = "Available Bytes";

		/// <summary>
		/// 提交的字节数  该监视器反映了已为应用程序分配（已提交）的虚拟内存量。
		/// </summary>
		public const string Counter_Committed_Bytes = "Committed Bytes";

        /// <summary>
        /// Committed Limit  该监视器指示可以提交的最大虚拟内存量。 
        /// </summary>
        public const string Counter_Committed_Limit = "Committed Limit";


		/// <summary>
		/// Write Copies/sec    该监视器表示了操作系统页错误处理程序出现错误每秒复制页数的速率。 
		/// </summary>
		public const string Counter_Write_Copies_sec = "Write Copies/sec";



		/// <summary>
		/// 转换错误/秒    该监视器捕获了页面错误每秒从内存的其它位置得到解决的速率。 
		/// </summary>
		public const string Counter_Transition_Faults_sec = "Transition Faults/sec";


		/// <summary>
		/// Cache Faults/sec    该监视器捕获了页面错误每秒从缓存得到解决的速率。 
		/// </summary>
		public const string Counter_Cache_Faults_sec		 = "Cache Faults/sec";

		/// <summary>
		/// Demand Zero Faults/sec    该监视器捕获了页面错误每秒从清零得到解决的速率。
		/// </summary>
		public const string Counter_Demand_Zero_Faults_sec = "Demand Zero Faults/sec";


		/// <summary>
		/// 页面/秒   该监视器表明了页面在内存及磁盘中交换的速率。 
		/// </summary>
		public const string Counter_Pages_sec				 = "Pages/sec"; 



		/// <summary>
		/// 页面输入/秒   该监视器表明了为解决硬错误页面从磁盘读取的页面总数的个数（而非页面数量）。
		/// </summary>
		public const string Counter_Pages_Input_sec			 = "Pages Input/sec"; 



		
		/// <summary>
		/// Page Reads/sec Reflects the number of times the disk was read to resolve hard page faults. It is a primary indicator 
		/// of the kinds of faults that cause system-wide delays. It includes read operations 
		/// to satisfy cache faults when file data needed to resolve the page fault was not in the
		/// file-system cache. The primary counter to observe is the number of read operations, 
		/// which is reported in Page Reads/sec rather than the number of pages read, which is 
		/// reported in Pages Input/sec.
		/// 
		/// 该监视器反映了磁盘为了解决硬错误页面被读取的次数。它是操作系统错误的主要指示器。它包括当需要的文件数据没有解决页面缺页时从文件系统 
		/// 缓存读取操作(这样便减少操作系统的错误 而不是 从应用程序那里即加载也可能会导致增加硬错误页面的出现 再因为从应用程序加载不需要进行读取操作到
		/// 的文件系统缓存上 一个需要观测的主要计数器是 读操作的数目 列如 页面读取/秒 而非从页面输入/读读取的页面数目
		/// </summary>
		public const string Counter_Page_Reads_sec = "Page Reads/sec"; 



		/// <summary>
		/// 页面输出/秒   该监视器表明了更改的页面已经被写入磁盘上的页面文件以释放真实内存空间的页面总数量（而非页面数量）。
		/// </summary>
		public const string Counter_Pages_Output_sec = "Pages Output/sec"; 






		/// <summary>
		/// 池分页字节  该监视器捕获了在分页池中在分配空间中的实际字节数。这些空间用于类似控制数据的特定系统结构。
		/// </summary>
		public const string Counter_Pool_Paged_Bytes = "Pool Paged Bytes"; 

		/// <summary>
		/// 池非分页字节  该监视器捕获了在非分页池中在分配空间中的实际字节数。这些空间用于类似控制数据的特定系统结构。
		/// </summary>
		public const string Counter_Pool_Nonpaged_Bytes = "Pool Nonpaged Bytes"; 

		/// <summary>
		/// 页面写\秒   该监视器表明了写入磁盘的页面总数，以解决硬错误页面（硬错误的一个主要指示器）。
		/// </summary>
		public const string Counter_Page_Writes_sece = "Page Writes/sec"; 

        /// <summary>
        /// 池分页分配  该监视器捕获了类似文件系统元素控制数据占用的池分页中实际分配空间的总数。
        /// </summary>
        public const string Counter_Pool_Paged_Allocs = "Pool Paged Allocs"; 


		/// <summary>
		/// 池非分页分配  该监视器捕获了为类似文件系统元素控制数据的结构在池非分页占用实际分配空间的总数 。 
		/// </summary>
		public const string Counter_Pool_Nonpaged_Allocs	 = "Pool Nonpaged Allocs"; 

	
		/// <summary> 系统页表条目数  该监视器捕获了当前没有分配使用的系统页表条目实际数目。当空闲系统页表条目数目低于7000时，有些系统会崩溃。
		/// 
		/// </summary>
		public const string Counter_Free_System_Page_Table_Entries = "Free System Page Table Entries"; 


		/// <summary>
		/// Cache Bytes   该监视器反映了用于当前的系统缓存大小（包括系统工作集、备用及调制的页面）。
		/// 
		/// </summary>
		public const string Counter_Cache_Bytes = "Cache Bytes"; 

		/// <summary> Cache Bytes  Peak   该监视器捕获了用于通用系统缓存最大大小次数的记录（包括系统工作集、备用及调制的页面）。这是一个很重要的计数器，因为它反映每一个系统缓存变化。该值反映了缓存的最大历史值。
		/// 
		/// </summary>
		public const string Counter_Cache_Bytes_Peak = "Cache Bytes Peak"; 

		/// <summary> System Code Total Bytes    该监视器捕获了已分配任何时候都承担交换区负荷内核代码占用的虚拟内存量。 
		/// 
		/// </summary>
		public const string Counter_System_Code_Total_Bytes = "System Code Total Bytes"; 

		/// <summary>System Code Resident Bytes   该监视器反映了当前在物理内存中的需要页来满足交换区负荷代码的字节数（如内核代码页被加载）。
		/// </summary>
		public const string Counter_System_Code_Resident_Bytes = "System Code Resident Bytes"; 

		/// <summary>System Driver Total Bytes    该监视器反映了已分配内核驱动器任何时候都承担的交换区负荷虚拟内存量。
		/// 
		/// </summary>
		public const string Counter_System_Driver_Total_Bytes = "System Driver Total Bytes"; 

		/// <summary> System Driver Resident Bytes    该监视器反映了为满足交换区负荷的驱动页代码当前位于物理内存中的字节数。
		/// 
		/// </summary>
		public const string Counter_System_Driver_Resident_Bytes = "System Driver Resident Bytes"; 
		/// <summary>   System Cache Resident Bytes    
		/// </summary>
		public const string Counter_System_Cache_Resident_Bytes = "System Cache Resident Bytes"; 

		/// <summary>%Committed Bytes In Use    该监视器反映了被使用的已提交虚拟内存量。  该监视器捕获了已提交的永久性缓存文件占用的虚拟内存量 
		/// 
		/// </summary>
		public const string Counter_Per_Committed_Bytes_In_Usee = "% Committed Bytes In Use"; 

		/// <summary>Available KBytes   该监视器反映了可用于进程、系统缓存或分页池的物理内存空间（以KB为单位）。
		/// 
		/// </summary>
		public const string Counter_Available_KBytes = "Available KBytes"; 

		/// <summary>Available MBytes   该监视器反映了可用于进程、系统缓存或分页池的物理内存空间（以MB为单位）。
		/// 
		/// </summary>
		public const string Counter_Available_MBytes = "Available MBytes"; 
		#endregion Fields
		/// <summary>
		/// Reads the "Memory" category; the counter defaults to "% Committed Bytes In Use", and any
		/// of the names above can be set instead.
		/// </summary>
		public MemoryCounter():base("Memory")
		{
			CounterName   = Counter_Per_Committed_Bytes_In_Usee;
		}
	}
}

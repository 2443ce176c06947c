/*
 * Names a counter in the Processor performance counter category, with the standard counter and
 * instance names as constants. It defaults to total processor time across all processors. It only
 * fills in the names held by SimpleCounter and reads no counter values itself.
 */
namespace Meta.Diagnostics{
	/// <summary>
	/// 处理器计数器
	/// </summary>
	public class ProcessorCounter : SimpleCounter{
		/// <summary>
		/// 处理器计数器参数
		/// </summary>
		public const string Counter_Per_ProcessorTime="% Processor Time";
		public const string Counter_Per_UserTime="% User Time";
		public const string Counter_PrivilegedTime="% Privileged Time";
		public const string Counter_Interrupts = "Interrupts/sec";
		public const string Counter_Per_DPC="% DPC Time";
		public const string Counter_Per_Interrupt = "% Interrupt Time";
		public const string Counter_DPCs = "DPCs Queued/sec";
		public const string Counter_DPCRate = "DPC Rate";
		public const string Counter_Idle = "% Idle Time";
		public const string Countert_Per_C1 ="% C1 Time";
		public const string Counter_Per_C2 ="% C2 Time";
		public const string Counter_Per_C3 ="% C3 Time";
		public const string Counter_C1 = "C1 Transitions/sec";
		public const string Counter_C2 = "C2 Transitions/sec";
		public const string Counter_C3 = "C3 Transitions/sec";
		/// <summary>
		/// _Total selects the aggregate of all processors; Instance_0 selects the first processor
		/// only.
		/// </summary>
		public const string Instance_Total = "_Total";
		public const string Instance_0 = "0";

		/// <summary>
		/// Callers can set CounterName and InstanceName to any of the constants above after
		/// construction; the category stays Processor.
		/// </summary>
		public ProcessorCounter():base("Processor"){
			CounterName = Counter_Per_ProcessorTime;
			InstanceName = Instance_Total;

		}
		
	}//end class
}//end namespace

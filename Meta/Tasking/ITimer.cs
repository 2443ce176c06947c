/*
 * Disposable timer whose due time and period can be changed.
 */
using System;

namespace Meta.Tasking
{
	public interface ITimer: IDisposable
	{
		void Change(int dueTime,int period);
	}
}

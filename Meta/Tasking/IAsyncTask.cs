/*
 * Contract for a task with a `Target` body and `Progress` text.
 */
using System;

namespace Meta.Tasking
{
	public interface IAsyncTask
	{
		void Target();
		
		string Progress();
	}
	

}

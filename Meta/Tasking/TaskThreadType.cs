/*
 * Thread mode of a `TaskNode`: `Single` or `Multi`.
 */
using System;

namespace Meta.Tasking
{
	public enum TaskThreadType
	{
		Single,
		Multi
	}

}

/*
 * Task contract: `Execute` takes a `Task`; `Deserialize` receives `TaskNode.Comments`.
 */
namespace Meta.Tasking
{
	public interface ITask
	{
		void Execute(Task t);
		void Deserialize(string comments);
	}
}

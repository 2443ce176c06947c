/*
 * Contract for fetching an administered object by its integer id.
 */
namespace Meta.Contents {
	public interface IAdminObject {
		object GetObj(int id);
	}
}

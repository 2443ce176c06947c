/*
 * Lets an edited object save itself; returning true tells Editor that the save is done.
 */
namespace Meta.Web.Common
{
    public interface IEdit
    {
        bool Update(bool editMode);
    }
}

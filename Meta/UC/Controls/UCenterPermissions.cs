/*
 * Empty class with only a parameterless constructor; it holds no state.
 */
namespace Meta.UC.Controls
{
    public class UCenterPermissions
    {
        public UCenterPermissions()
        {
        }
    }
}

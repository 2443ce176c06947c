/*
 * Holds permission id 6001, which MessageList passes to Permissions.AccessCheck.
 */
namespace Meta.Plugin
{
    public class PluginHelper
    {
        public PluginHelper()
        {
            
        }

        public static int PermissionID = 6001;
    }
}

/*
 * Contract for plugin items that report their validity as a boolean.
 */
namespace Meta.Contents
{
    public interface IPluginItem
    {
        bool Validate();
    }

}

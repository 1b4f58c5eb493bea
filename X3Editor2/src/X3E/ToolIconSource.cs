/*
 * Tells whether a tool icon is built in or external.
 */
namespace GALRALIX.X3E
{
    internal enum ToolIconSource
    {
        buildIn,
        external
    }
}

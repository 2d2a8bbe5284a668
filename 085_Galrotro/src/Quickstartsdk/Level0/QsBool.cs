/*
 * Declares QsBool, where True has value 0 and False has value 1.
 */
namespace Quickstartsdk.Level0
{
    public enum QsBool
    {
        True, False
    }
}

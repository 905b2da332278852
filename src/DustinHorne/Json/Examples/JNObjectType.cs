/*
 * Two object kinds for the JSON examples: BaseClass is 0 and SubClass is 1.
 */
namespace DustinHorne.Json.Examples
{
    public enum JNObjectType
    {
        BaseClass = 0,
        SubClass = 1,
    }
}

/*
 * Internal parser condition codes and the exporter callback that writes a value to a JsonWriter.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray = 0,
        InObject = 1,
        NotAProperty = 2,
        Property = 3,
        Value = 4,
    }

    /// <summary>
    /// The generic and non-generic ExporterFunc share one name and are told apart by type-parameter
    /// count; only the generic one is public.
    /// </summary>
    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}

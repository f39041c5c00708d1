// Stand-in replacement of LitJSON (with this project's fork additions) built on Newtonsoft.Json.
// Not the real LitJSON library: only the members the player core calls.

namespace LitJson
{
    /// <summary>
    /// The kind of value a JsonData holds (LitJSON's values, plus Uint from the project's fork).
    /// </summary>
    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean,

        Uint
    }
}

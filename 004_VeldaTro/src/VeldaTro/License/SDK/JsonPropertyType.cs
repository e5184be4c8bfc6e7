using System;
using VCLogWebSDK;

namespace VeldaTro.License.SDK
{
    /// <summary>
    /// Json value type
    /// </summary>
    public enum JsonPropertyType
    {
        String,
        Object,
        Array,
        Number,
        Bool,
        Null,
    }
}

using System;

namespace VeldaTro.License.SDK
{
    /// <summary>
    /// LicData type
    /// </summary>
    public enum LicDataType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unkown = 0,

        /// <summary>
        /// A 32-bit unsigned integer
        /// </summary>
        Numeric = 1,

        /// <summary>
        /// A conventional C null-terminating string
        /// </summary>
        Text = 2,

        /// <summary>
        /// The 64-bit number of 100-nanosecond units since 00:00:00, January 1, 1601
        /// </summary>
        DateTime = 3,
    }
}

// Stand-in for the licence client's hidden string table (StringLookup.Strings).
// The real table is the product's own encoded resource; by the project's rules it is not decoded
// and no plain text is put in its place. Each entry answers its own number, so the client runs
// (and is refused, as no licence server runs here) without the hidden texts.
using System.Globalization;

namespace StringLookup
{
    internal static class Strings
    {
        public static string Get(int index)
        {
            return index.ToString(CultureInfo.InvariantCulture);
        }
    }
}

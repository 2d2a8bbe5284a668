// Stand-in for the string resources of Infragistics' Infragistics.Win.Misc assembly, written from the callers:
// the designer texts, read from strings.resx.
using System.Resources;

namespace Infragistics.Win.Misc
{
    internal static class SR
    {
        private static readonly ResourceManager resources = new ResourceManager("Infragistics.Win.Misc.strings", typeof(SR).Assembly);

        public static string GetString(string name)
        {
            return resources.GetString(name) ?? name;
        }
    }
}

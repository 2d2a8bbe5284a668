/*
 * Holds a revision number as an internal string constant.
 */
namespace Galrotro.Jalnetia.Versions
{
	class RevisionVersion
    {
        internal const string Version = "41298";
	}
}

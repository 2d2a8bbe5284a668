/*
 * Reads the running assembly's version and compares dotted version strings numerically, part by
 * part, rather than as text.
 */
using System.Reflection;

namespace RalnoRen
{
    class VersionNumber
    {
        public static string getAppVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static bool isVersionNewer(string existingVersion, string newVersion)
        {
            char[] splitter = { '.' };
            var existingIds = existingVersion.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries);
            var newIds = newVersion.Split(splitter, System.StringSplitOptions.RemoveEmptyEntries);
            if (int.Parse(newIds[0]) > int.Parse(existingIds[0]))
                return true;       // new version <> existing version
            if (int.Parse(newIds[0]) == int.Parse(existingIds[0]))
            {
                if (int.Parse(newIds[1]) > int.Parse(existingIds[1]))
                    return true;       // new version <> existing version
                if (int.Parse(newIds[1]) == int.Parse(existingIds[1]))
                {
                    if (int.Parse(newIds[2]) > int.Parse(existingIds[2]))
                        return true;       // new version <> existing version
                    if ((int.Parse(newIds[2]) == int.Parse(existingIds[2])) &&
                        (existingIds.Length > 3) && (newIds.Length > 3) &&
                        (int.Parse(newIds[3]) > int.Parse(existingIds[3])))
                        return true;       // new version <> existing version
        }
            }
            return false;
        }

        public static bool isVersionDifferent(string newVersion)
        {
            if (newVersion != getAppVersion()) return true;
            return false;
        }
    }
}

/*
 * Captures a creation timestamp and the product build version string when the object is built, and
 * formats the two together for display.
 */
using System;

namespace Galrotro.Platform
{
    /// <summary>
    /// BuildVersion.
    /// </summary>
    [Serializable]
    public class BuildVersion
    {
        /// <summary>
        /// BuildVersion
        /// </summary>
        public BuildVersion()
        {
            // This is local time, not UTC, and the ToString format does not include a time zone.
            CreationDate = DateTime.Now;
            // Reads the version through the EnvironmentData singleton, which creates the singleton
            // and its ProductData on first use.
            VersionInfo = EnvironmentData.GetInstance().Product.BuildVersion.ToString();
        }

        /// <summary>
        /// CreationDate
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// VersionInfo
        /// </summary>
        public string VersionInfo { get; set; }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            return "V=" + VersionInfo + "; Created=" + CreationDate.ToString("dd/MM/yyyy HH:mm:ss.fff");
        }
    }
}

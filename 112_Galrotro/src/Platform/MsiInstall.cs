using System.Runtime.InteropServices;

namespace Galrotro.Platform
{
    /// <summary>
    /// Asks Windows Installer about the features of an installed product.
    /// </summary>
    public static class MsiInstall
    {
        /// <summary>
        /// INSTALLSTATE values that MsiQueryFeatureState returns.
        /// </summary>
        private enum InstallState
        {
            Unknown = -1,
            Advertised = 1,
            Absent = 2,
            Local = 3,
            Source = 4,
            Default = 5,
        }

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern InstallState MsiQueryFeatureState(string szProduct, string szFeature);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiConfigureFeature(string szProduct, string szFeature, InstallState eInstallState);

        /// <summary>
        /// Installs an advertised feature of the product locally. True if the feature is installed
        /// afterwards (or already was).
        /// </summary>
        /// <param name="productCode">The product code of the installed product.</param>
        /// <param name="feature">The name of the feature.</param>
        /// <returns>True if the feature is installed.</returns>
        public static bool InstallAdvertisedFeature(string productCode, string feature)
        {
            if (MsiQueryFeatureState(productCode, feature) != InstallState.Advertised)
            {
                return IsFeatureAvailable(productCode, feature);
            }
            return MsiConfigureFeature(productCode, feature, InstallState.Local) == 0;
        }

        /// <summary>
        /// True if the feature of the product is installed (locally, to run from source or by
        /// default) or advertised, that is installed on first use.
        /// </summary>
        /// <param name="productCode">The product code of the installed product.</param>
        /// <param name="feature">The name of the feature.</param>
        /// <returns>True if the feature can be used.</returns>
        public static bool IsFeatureAvailable(string productCode, string feature)
        {
            switch (MsiQueryFeatureState(productCode, feature))
            {
                case InstallState.Advertised:
                case InstallState.Local:
                case InstallState.Source:
                case InstallState.Default:
                    return true;
                default:
                    return false;
            }
        }
    }
}

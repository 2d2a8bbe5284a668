#region

using System;
using System.Drawing;
using System.IO;
using System.Resources;
using Galrotro.Base.Contracts;

#endregion

namespace Galrotro.Platform
{
    /// <summary>
    ///   This class holds references to the reading of file-resources by euqipping its members with either get 
    ///   or set accessors.
    /// </summary>
    public static class GuiElements
    {
        /// <summary>
        /// All lookups below resolve paths against this setup directory, captured once when the
        /// class is first used.
        /// </summary>
        private static readonly IFileSystemData fsd = EnvironmentData.GetInstance().FileSystem;

        #region HTML pages to view

        /// <summary>
        ///   Gets the name of the browser file.
        ///   Searches a unique *.htm file under CustomBrowser folder.
        ///   if more than one, the newer one is taken.
        /// </summary>
        public static string BrowserFileName
        {
            get
            {
                try
                {
                    // Defaults to the normal browser folder; the roaming flag only switches which
                    // folder name is searched, not the search order.
                    string strFolder = MarketSegments.CUSTOMBROWSER;

                    //------------------------
                    // Special case: Roaming
                    //------------------------
                    string val = RegistryData.ReadLastRecentlyUsed("Roaming");
                    // The last recently used "Roaming" value decides the folder, so a stale
                    // registry value picks the roaming pages even when not roaming.
                    if (Tools.IsTrue(val))
                    {
                        strFolder = MarketSegments.CUSTOMBROWSERROAMING;
                    }

                    //----------------------------
                    // Market Segment Corporate
                    //----------------------------
                    DirectoryInfo dirCustomBrowserOfCorporate = new DirectoryInfo
                        (Path.Combine(fsd.SetupDirectory, "Corporate\\" + strFolder));
                    FileInfo fi = null;
                    FileInfo[] fiArr = null;

                    // The folder found and not empty.
                    if (dirCustomBrowserOfCorporate.Exists)
                    {
                        // A corporate folder that exists wins outright, even if it holds no *.htm
                        // file; the market segment tree is then not searched and the result is
                        // empty.
                        fiArr = dirCustomBrowserOfCorporate.GetFiles("*.htm");
                    }
                    else
                    {
                        // Searches the market segment hierarchy from the deepest level upwards and
                        // returns the first folder level that has matching files, or null.
                        fiArr = MarketSegments.MarketSegmentBrowserFiles(strFolder, "*.htm");
                    }

                    //------------------------
                    // evaluate search result
                    //------------------------

                    if (fiArr == null || fiArr.Length == 0)
                    {
                        // Empty string means no page was found; null is kept for the case where
                        // the lookup itself threw.
                        return string.Empty;
                    }

                    // In case of more than 1 files, we take the newest one
                    DateTime fiDT = DateTime.Now;
                    try
                    {
                        // Picks the file with the latest write time; on equal times the earlier
                        // entry in the array is kept because the comparison is strictly greater.
                        fi = fiArr[0];
                        fiDT = fiArr[0].LastWriteTime;
                        for (int i = 1; i < fiArr.Length; i++)
                        {
                            if (fiArr[i].LastWriteTime.CompareTo(fiDT) > 0)
                            {
                                fi = fiArr[i];
                                fiDT = fi.LastWriteTime;
                            }
                        }
                    }
                    catch
                    {
                    } // ignore any eror

                    // Reached only with at least one file, so fi is set unless reading the first
                    // entry failed inside the try above.
                    Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose, "BrowserFileName:" + fi.FullName);
                    return fi.FullName;
                }
                catch (Exception ex)
                {
                    Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, "BrowserFileName");
                    // Any failure is logged and reported as null, which differs from the empty
                    // string returned when no file exists.
                    return null;
                }
            }
        }

        /// <summary>
        ///   Gets the name of the custom help support file.
        /// </summary>
        /// <value>The name of the custom help support file.</value>
        public static string CustomHelpSupportFileName
        {
            // Corporate copy first, then the market segment tree; empty string when neither holds
            // a non-empty file.
            get { return Corporate_MS("CustomHelpSupport.html"); }
        }

        /// <summary>
        ///   Gets the name of the custom set PIN help file.
        /// </summary>
        /// <value>The name of the custom set PIN help file.</value>
        public static string CustomEnterPINHelpFileName
        {
            get { return Corporate_MS("EnterPIN.html"); }
        }

        /// <summary>
        ///   Gets the name of the hot line file.
        /// </summary>
        public static string HotLineFileName
        {
            get
            {
                // The hot line page is named after the country code and PLMN, e.g. a value "26201"
                // looks for "26201.html".
                string countryCodePLMN = EnvironmentData.GetInstance().Opco.CountryCodePLMN;
                // CheckEmptyFile is applied because MarketSegmentSpecificFile returns null when
                // nothing is found and does not check the file size.
                return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile(countryCodePLMN + ".html"));
            }
        }

        #endregion

        /// <summary>
        ///   Gets the mobile broadband icon.
        /// </summary>
        /// <value>The mobile broadband icon.</value>
        public static Icon MobileBroadbandIcon
        {
            // Null when no icon file is found or the file cannot be read as an icon.
            get { return IconFromFile(Corporate_MS("MobileBroadband.ico")); }
        }

        /// <summary>
        ///   Gets the name of the prepay topup help file.
        /// </summary>
        public static string PrepayTopupHelpFileName
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("PrepayTopup.html")); }
        }

        /// <summary>
        ///   Gets the name of the own number help file.
        /// </summary>
        public static string OwnNumberHelpFileName
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("OwnNumberHelp.html")); }
        }


        /// <summary>
        ///   Gets the name of the sim activiation help file.
        /// </summary>
        public static string SimActivationFileName
        {
            get
            {
                string countryCodePLMN = EnvironmentData.GetInstance().Opco.CountryCodePLMN;
                // Named as country code and PLMN followed by "SimActivation.html"; unlike the help
                // pages, no corporate override is consulted.
                return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile(countryCodePLMN + "SimActivation.html"));
            }
        }

        /// <summary>
        ///   Gets the SMS image.
        /// </summary>
        /// <value>The SMS image.</value>
        public static Image SmsImage
        {
            get { return ImageFromFile(Corporate_MS("SMS.png")); }
        }

        /// <summary>
        ///   Gets the dual branding banner.
        /// </summary>
        public static Image DualBrandingBanner
        {
            get
            {
                // Dual branding banners come only from the market segment tree, never from the
                // corporate folder.
                string path = MarketSegments.MarketSegmentSpecificFile("Galrotro.png");
                return ImageFromFile(path);
            }
        }

        /// <summary>
        ///   Gets the dual branding banner of quick-start wizard.
        /// </summary>
        public static Image DualBrandingBannerForQuickStart
        {
            get
            {
                string path = MarketSegments.MarketSegmentSpecificFile("QuickStart_Galrotro.png");
                return ImageFromFile(path);
            }
        }

        /// <summary>
        ///   Gets the branding banner.
        /// </summary>
        public static Image BrandingBanner
        {
            get
            {
                // corporates are handled in the caller
                string filename = Path.Combine(fsd.SetupDirectory, "Corporate\\Banner.png");

                // A missing or empty corporate banner falls back to the per-PLMN banner, e.g.
                // "Banner26201.PNG" for a value "26201".
                if (Tools.IsEmptyFile(filename))
                {
                    filename = MarketSegments.MarketSegmentSpecificFile(
                        "Banner" + EnvironmentData.GetInstance().Opco.CountryCodePLMN + ".PNG");
                }

                return ImageFromFile(filename);
            }
        }

        /// <summary>
        ///   Gets the branding banner.
        /// </summary>
        public static Image BrandingBannerForQuickStart
        {
            get
            {
                // corporates are handled in the caller
                string filename = Path.Combine(fsd.SetupDirectory, "Corporate\\QuickStart_Banner.png");

                // Same fallback as BrandingBanner, using the "QuickStart_Banner" prefix.
                if (Tools.IsEmptyFile(filename))
                {
                    filename = MarketSegments.MarketSegmentSpecificFile("QuickStart_Banner" +
                                                                        EnvironmentData.GetInstance().Opco.
                                                                            CountryCodePLMN + ".PNG");
                }

                return ImageFromFile(filename);
            }
        }

        /// <summary>
        ///   Gets the name of the what's new file.
        /// </summary>
        public static string WhatsNew
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("WhatsNew.htm")); }
        }

        /// <summary>
        ///   Gets the name of the registration page.
        /// </summary>
        /// <value>The name of the registration page.</value>
        public static string RegistrationPage
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("Register.html")); }
        }

        #region Private Methods

        /// <summary>
        ///   Gets the icon from file.
        /// </summary>
        /// <param name="fn"> The file name. </param>
        /// <returns>The image</returns>
        private static Icon IconFromFile(string fn)
        {
            Icon icon;

            // Returns null for a missing or empty file and also when the file cannot be loaded as
            // an icon.
            if (!Tools.IsEmptyFile(fn))
            {
                try
                {
                    icon = new Icon(fn);
                }
                catch (Exception)
                {
                    icon = null;
                }
            }
            else
            {
                return null;
            }

            return icon;
        }

        /// <summary>
        ///   Corporates the MarketSegment.
        /// </summary>
        /// <param name="filename"> The filename. </param>
        /// <returns> The filename or string.empty. </returns>
        private static string Corporate_MS(string filename)
        {
            // first: check corporate distribution
            string fn = Path.Combine(fsd.SetupDirectory, "Corporate\\" + filename);
            // A zero-length corporate file counts as absent, so an empty placeholder does not hide
            // the market segment file.
            if (!Tools.IsEmptyFile(fn))
            {
                return fn;
            }

            // then: check distribution for correct market segment
            fn = MarketSegments.MarketSegmentSpecificFile(filename);
            // The market segment lookup may return null; IsEmptyFile is relied on to treat that as
            // absent.
            if (!Tools.IsEmptyFile(fn))
            {
                return fn;
            }

            // Callers get an empty string, not null, when neither location has the file.
            return String.Empty;
        }

        /// <summary>
        ///   Gets the image from file.
        /// </summary>
        /// <param name="fn"> The file name. </param>
        /// <returns> The Image. </returns>
        private static Image ImageFromFile(string fn)
        {
            string tmpString = string.Empty;
            Image image = null;

            // A missing or empty file gives null without logging.
            if (!Tools.IsEmptyFile(fn))
            {
                try
                {
                    var theFn = new FileInfo(fn);
                    // The image is loaded from a copy in the temp folder, "~" plus the file name,
                    // because Image.FromFile keeps its source file locked while the image is
                    // alive.
                    var fhTmp = Path.Combine(fsd.TempDirectory, "~" + theFn.Name);
                    try
                    {
                        // this should be in the first attempt
                        if (File.Exists(fhTmp))
                        {
                            var fileInfo = new FileInfo(fhTmp);
                            // Clears read-only and other attributes so the overwrite by File.Copy
                            // can succeed.
                            fileInfo.Attributes = FileAttributes.Normal;
                        }

                        File.Copy(fn, fhTmp, true);
                        image = Image.FromFile(fhTmp);
                    }
                    catch (Exception)
                    {
                        // If the copy failed, for example because an earlier image still locks the
                        // temp copy, the existing temp copy is loaded, then the original as a last
                        // resort.
                        if (File.Exists(fhTmp))
                        {
                            try
                            {
                                // The C1/C2/C3 tag records in the error log which fallback was
                                // being tried when the last failure occurred.
                                tmpString = "C1:" + fhTmp;
                                image = Image.FromFile(fhTmp);
                            }
                            catch (Exception)
                            {
                                tmpString = "C2:" + fn;
                                image = Image.FromFile(fn);
                            }
                        }
                        else
                        {
                            tmpString = "C3:" + fn;
                            image = Image.FromFile(fn);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, "ImageFromFile:" + fn + ":" + tmpString);
                    // Any failure in every path is logged with the fallback tag and gives null.
                    return null;
                }
            }

            return image;
        }

        #endregion
    }
}

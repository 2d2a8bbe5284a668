/*
 * Resolves paths and loads images for branded UI content, choosing between an override folder
 * named Corporate under the setup directory and files looked up through MarketSegments. The static
 * constructor caches the file-system data from the EnvironmentData singleton before any member is
 * first used. Most properties either return a path passed through Tools.CheckEmptyFile, or hand a
 * path to ImageFromFile or IconFromFile, which return null instead of throwing. Corporate_MS and
 * the banner and splash properties share one order: the Corporate file is used unless
 * Tools.IsEmptyFile rejects it, and otherwise the market-segment file is used.
 */
namespace Galrotro.Data
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;

    public class GuiElements
    {
        #region [ . Public Properties . ]

        /// <summary>
        /// Captured once in the static constructor. All path building reads SetupDirectory and
        /// TempDirectory from this instance.
        /// </summary>
        private static IFileSystemData fsd;

        static GuiElements()
        {
            fsd = EnvironmentData.GetInstance().FileSystem;
        }

        public static string AbcActivationFileName
        {
            get
            {
                // The country code is prefixed to the file name, so code <c> gives
                // <c>ABCActivation.html. HotLineFileName and SimActivationFileName build their
                // names the same way.
                string opco = EnvironmentData.GetInstance().Opco.CountryCodePLMN;
                return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile(opco + "ABCActivation.html"));
            }
        }

        public static string BrowserFileName
        {
            get
            {
                try
                {
                    string browserSubdir = "custombrowser";
                    
                    // When the registry's last-used Roaming value counts as true, the roaming
                    // browser folder is searched instead.
                    string rlu = RegistryData.ReadLastRecentlyUsed("Roaming");
                    if (Tools.IsTrue(rlu)) browserSubdir = "custombrowserroaming";

                    DirectoryInfo d;
                    FileInfo f = null;
                    FileInfo[] fileArray = null;

                    d = new DirectoryInfo(
                                    System.IO.Path.Combine(
                                    fsd.SetupDirectory, 
                                    @"Corporate\" + browserSubdir)
                                    );
                    
                    // An existing Corporate folder takes priority even when it holds no .htm
                    // files. In that case the result is String.Empty rather than a market-segment
                    // file.
                    if (d.Exists)
                    {
                        // The three-letter pattern *.htm also matches .html files, following the
                        // usual rule for GetFiles search patterns with three-character extensions.
                        fileArray = d.GetFiles("*.htm");
                    }
                    else
                    {
                        fileArray = MarketSegments.MarketSegmentBrowserFiles(browserSubdir, "*.htm");
                    }

                    // There are three outcomes: a full path, String.Empty when no file was found,
                    // or null when an exception was thrown and logged.
                    if ((fileArray == null) || (fileArray.Length == 0))
                    {
                        return String.Empty;
                    }
                    else
                    {
                        DateTime minDate;
                        try
                        {
                            f = fileArray[0];
                            minDate = fileArray[0].LastWriteTime;
                            // Despite the variable name, this keeps the file with the latest
                            // LastWriteTime. The strict greater-than means a tie keeps the earlier
                            // array entry; for example, if b.htm was written after a.htm, b.htm is
                            // returned.
                            for (int i = 1; i < fileArray.Length; i++)
                            {
                                if (fileArray[i].LastWriteTime.CompareTo(minDate) > 0)
                                {
                                    f = fileArray[i];
                                    minDate = fileArray[i].LastWriteTime;
                                }
                            }
                        }
                        catch { }

                        Utilities.Logger.Log(TraceLevel.Verbose, "BrowserFileName:" + f.FullName);
                        return f.FullName;
                    }
                }
                catch (Exception ex)
                {
                    Utilities.Logger.Log(TraceLevel.Error, ex, "BrowserFileName");
                    return null;
                }
            }
        }

        public static string CustomHelpSupportFileName
        {
            get
            {
                return Corporate_MS("CustomHelpSupport.html");
            }
        }

        public static string CustomEnterPINHelpFileName
        {
            get
            {
                return Corporate_MS("EnterPIN.html");
            }
        }

        public static string HotLineFileName
        {
            get
            {
                string opco = EnvironmentData.GetInstance().Opco.CountryCodePLMN;
                return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile(opco + ".html"));
            }
        }

        public static Icon MobileBroadbandIcon
        {
            // Callers must handle null, because IconFromFile returns null for a rejected path or
            // an unreadable icon.
            get { return IconFromFile(Corporate_MS("MobileBroadband.ico")); }
        }

        public static string PrepayTopupHelpFileName
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("PrepayTopup.html")); }
        }

        public static string OwnNumberHelpFileName
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("OwnNumberHelp.html")); }
        }

        public static string SimActivationFileName
        {
            get
            {
                string opco = EnvironmentData.GetInstance().Opco.CountryCodePLMN;
                return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile(opco + "SimActivation.html"));
            }
        }

        public static Image SmsImage
        {
            get { return ImageFromFile(Corporate_MS("SMS.png")); }
        }

        public static Image DualBrandingBanner
        {
            get
            {
                // No Corporate override is checked here, unlike in BrandingBanner.
                string fn = MarketSegments.MarketSegmentSpecificFile("Galrotro.png");
                return ImageFromFile(fn);
            }
        }

        public static Image DualBrandingBannerForQuickStart
        {
            get
            {
                string fn = MarketSegments.MarketSegmentSpecificFile("QuickStart_Galrotro.png");
                return ImageFromFile(fn);
            }
        }

        public static Image BrandingBanner
        {
            get
            {
                string fn = System.IO.Path.Combine(fsd.SetupDirectory, @"Corporate\Banner.png");
                // The fallback name embeds the country code, as in Banner<code>.PNG. The
                // quick-start banner and the splash screen follow the same pattern.
                if (Tools.IsEmptyFile(fn)) fn = MarketSegments.MarketSegmentSpecificFile("Banner" + EnvironmentData.GetInstance().Opco.CountryCodePLMN + ".PNG");
                return ImageFromFile(fn);
            }
        }

        public static Image BrandingBannerForQuickStart
        {
            get
            {
                string fn = System.IO.Path.Combine(fsd.SetupDirectory, @"Corporate\QuickStart_Banner.png");
                if (Tools.IsEmptyFile(fn)) fn = MarketSegments.MarketSegmentSpecificFile("QuickStart_Banner" + EnvironmentData.GetInstance().Opco.CountryCodePLMN + ".PNG");
                return ImageFromFile(fn);
            }
        }

        public static Image Splashscreen
        {
            get
            {
                string fn = System.IO.Path.Combine(fsd.SetupDirectory, @"Corporate\splashscreen.png");
                if (Tools.IsEmptyFile(fn)) fn = MarketSegments.MarketSegmentSpecificFile("splashscreen" + EnvironmentData.GetInstance().Opco.CountryCodePLMN + ".PNG");
                return ImageFromFile(fn);
            }
        }

        public static string WhatsNew
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("WhatsNew.htm")); }
        }

        public static string RegistrationPage
        {
            get { return Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile("Register.html")); }
        }


        #endregion [ . Public Properties . ]

        #region [ . Private Functions . ]

        private static Icon IconFromFile(string fn)
        {
            Icon ret;
            if (!Tools.IsEmptyFile(fn))
            {
                try
                {
                    // A file that exists but is not a valid icon throws here and yields null
                    // instead of the exception reaching the caller.
                    ret = new Icon(fn);
                }
                catch (System.Exception )
                {
                    ret = null;
                }
            }
            else
            {
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Example: "SMS.png" gives &lt;SetupDirectory&gt;\Corporate\SMS.png if accepted, else the
        /// market-segment path if accepted, else String.Empty.
        /// </summary>
        private static string Corporate_MS(string filename)
        {
            string fn = System.IO.Path.Combine(fsd.SetupDirectory, @"Corporate\" + filename);
            if (!Tools.IsEmptyFile(fn)) return fn;

            fn = MarketSegments.MarketSegmentSpecificFile(filename);
            if (!Tools.IsEmptyFile(fn)) return fn;

            return String.Empty;
        }

        private static Image ImageFromFile(string fn)
        {
            string step = string.Empty;
            Image im = null;
            if (!Tools.IsEmptyFile(fn))
            {
                try {
                    //
                    // Added to avoid a SHARING VIOLATION EXCEPTION when trygin to access an image which is being used from another thread
                    //
                    FileInfo sfi = new FileInfo(fn);
                    // Loading goes through a temp copy named "~" plus the source name, so
                    // Banner.png becomes <TempDirectory>\~Banner.png. Image.FromFile keeps its
                    // file locked until the image is disposed, so the lock falls on the copy.
                    // Sources with the same name in different folders share one copy.
                    string tfn = System.IO.Path.Combine(fsd.TempDirectory, "~" + sfi.Name);
                    try
                    {
                        if (File.Exists(tfn))
                        {
                            FileInfo finfo = new FileInfo(tfn);
                            // Clears flags such as read-only on an earlier copy so that File.Copy
                            // with overwrite can replace it.
                            finfo.Attributes = FileAttributes.Normal;
                        }
                        File.Copy(fn, tfn, true);
                        im = Image.FromFile(tfn);
                    }
                    catch (Exception)
                    {
                        // Fallbacks, recorded in step for the log: C1 reuses an existing copy, for
                        // example one still locked by an earlier load; C2 then loads the source
                        // directly; C3 loads the source when no copy exists.
                        if (File.Exists(tfn))
                        {
                            try
                            {
                                step = "C1:" + tfn;
                                im = Image.FromFile(tfn);
                            }
                            catch (Exception)
                            {
                                step = "C2:" + fn;
                                im = Image.FromFile(fn);
                            }
                        }
                        else
                        {
                            step = "C3:" + fn;
                            im = Image.FromFile(fn);
                        }
                    }
                }
                catch (Exception ex) {
                    // A failure in the fallbacks ends here with a null result, and step shows
                    // which path was tried last.
                    Utilities.Logger.Log(TraceLevel.Error, ex, "ImageFromFile:" + fn + ":" + step);
                    return null;
                }
            }
            return im;
        }

        #endregion [ . Private Functions . ]
    }
}

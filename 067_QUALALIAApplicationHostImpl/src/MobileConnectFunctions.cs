/*
 * Starts a VPN or a WLAN connection tool on request. StartVPN tells the VPN handler whether mobile
 * is idle and only logs failures. StartWlan logs the profile's WLAN settings and runs Start_Wlan.
 * Start_Wlan either opens the shell's wireless network view for the configured connection or
 * launches a configured external program, warning when its file is missing. Errors on the WLAN
 * path are reported to the user rather than rethrown.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class MobileConnectFunctions
    {
        #region Fields
        private readonly ServiceManager serviceManager;
        private readonly IVpnHandler vpnHandler;
        private readonly IL0Shell32WlanHandler shell32WlanHandler;
        #endregion

        #region Constructor
        internal MobileConnectFunctions(ServiceManager serviceManager, IVpnHandler vpnHandler)
        {
            if (serviceManager == null)
            {
                throw new ArgumentNullException("serviceManager");
            }

            if (vpnHandler == null)
            {
                throw new ArgumentNullException("vpnHandler");
            }
            this.serviceManager = serviceManager;
            this.vpnHandler = vpnHandler;
            // Unlike the two constructor arguments, this handler comes from the factory and is not
            // checked for null here.
            shell32WlanHandler = BaseFactory.GetInstanceOf<IL0Shell32WlanHandler>();
        }
        #endregion

        #region Methods
        internal void StartVPN()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {

                    // The flag is negated for ConnectVpn, so it receives true only when the mobile
                    // connection is not connected, connecting or disconnecting.
                    bool checkConnectInProgress = this.serviceManager.IsMobileConnectedOrConnectingOrDisconnecting();
                    this.vpnHandler.ConnectVpn(!checkConnectInProgress);
                }
                catch (Exception ex)
                {
                    // Failures are only written to the trace; the user sees nothing for a failed
                    // VPN start.
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public void StartWlan()
        {
            using (Tracer logger = new Tracer())
            {
                try
                {
                    logger.WriteTraceLine(MisaliaSettings.Profile.WlanSettings.ToString());
                    // The boolean result of Start_Wlan is discarded here.
                    this.Start_Wlan();
                }
                catch (Exception ex)
                {
                    DisplayMessages.ReportError(ex);
                }
            }
        }

        /// <summary>
        /// Returns true when the shell view reports success or the external program is started.
        /// Returns false when neither option is set, the program file is missing, or an exception
        /// was reported.
        /// </summary>
        private bool Start_Wlan()
        {
            bool retVal = false;

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // UseMS is checked first, so when both options are set only the shell view is
                    // used.
                    if (MisaliaSettings.Profile.WlanSettings.UseMS)
                    {
                        string connection = MisaliaSettings.Profile.WlanSettings.MsConnection;

                        retVal = this.shell32WlanHandler.ViewAvailableWirelessNetwork(connection);

                    }
                    else if (MisaliaSettings.Profile.WlanSettings.UseOther)
                    {
                        string wlanPath = MisaliaSettings.Profile.WlanSettings.Path;
                        if (DisplayMessages.FileExist(wlanPath))
                        {
                            QualaliaProcess wlanProcess = new QualaliaProcess(wlanPath) { Param = MisaliaSettings.Profile.WlanSettings.Param };

                            // retVal becomes true as soon as Start returns, without checking the
                            // program's outcome.
                            wlanProcess.Start(true, false);
                            retVal = true;
                        }
                        else
                        {
                            // The localized text is a format string, and the missing path fills
                            // its placeholder.
                            string errMessage = EnvironmentData.GetInstance().Languages.ReadMessage(Galrotro.Data.MessageID.VMCEM_File_not_exist_f).Text;

                            DisplayMessages.DisplayWarningMessage(string.Format(errMessage, wlanPath));
                        }
                    }

                    return retVal;

                }
                catch (Exception ex)
                {
                    DisplayMessages.ReportError(ex);
                    return false;
                }
            }
        }
        #endregion
    }
}

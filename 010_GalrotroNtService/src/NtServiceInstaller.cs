/*
 * Registers the service with the installer framework to run under LocalSystem, start manually and
 * depend on the WMI service. Once the install commits, a separate configuration executable is run
 * with /start and waited on. Its exit code, or the text of any exception, goes to the install log.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration.Install;
using Microsoft.Win32;
using Galrotro.Base.Contracts;

namespace Galrotro.NtService
{
    [RunInstaller(true)]
    public class NtServiceInstaller : Installer
    {
        public NtServiceInstaller()
        {
            ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller();
            // The LocalSystem account needs no credentials, so Username and Password stay null.
            serviceProcessInstaller.Account                 = ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password                = null;
            serviceProcessInstaller.Username                = null;
            Installers.Add(serviceProcessInstaller);

            ServiceInstaller serviceInstaller  = new ServiceInstaller();
            serviceInstaller.Description       = @"This is MISALIA test service.";

            serviceInstaller.DisplayName       = @"MISALIA Test Service";
            // This has to match the ServiceName set in NtService's constructor; both read
            // CommonStrings.NtServiceProcessName.
            serviceInstaller.ServiceName       = CommonStrings.NtServiceProcessName;
            serviceInstaller.ServicesDependedOn = new string[] { "winmgmt" };
            serviceInstaller.StartType         = ServiceStartMode.Manual;
            serviceInstaller.Committed        += ServiceInstaller_Committed;
            Installers.Add(serviceInstaller);
        }

        private void ServiceInstaller_Committed(object sender, InstallEventArgs e)
        {
            string _message;

            try
            {
                // The commit step blocks until the configuration process exits. A launch failure,
                // such as the executable not being found, is caught below and logged in place of
                // an exit code.
                Process process = Process.Start("MisaliaServiceConfig.exe", "/start");
                process.WaitForExit();
                _message = "Service configuration exit code is " + process.ExitCode;
                process.Dispose();
            }
            catch (Exception exc)
            {
                _message = exc.ToString();
            }

            Context.LogMessage(_message);
        }
    }
}

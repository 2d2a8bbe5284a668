/*
 * Chooses between an extended taskbar presenter loaded from a separate assembly and a plain tray
 * icon. The constructor links the notification model into the taskbar model. It then tries to load
 * the assembly named by the model from the current directory and to instantiate its class named
 * TaskbarPresenter. Success on a supported platform keeps that presenter's model and taskbar. Any
 * other outcome, including exceptions, falls back to a NotificationIconArea and passes null
 * taskbar, progress bar and balloon view to InitTaskBarFeatures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.LogEngine;

namespace Galrotro.View.Notification
{
    public class NotificationPresenter : ITaskbarPresenter
    {
        protected static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.NabAbc);
        private const string className = "TaskbarPresenter";
        private ITaskbarPresenter presenter;
        private ITaskBar taskbar;
        private IBalloonView balloonView;
        private INotificationArea notificationArea;
        private ITaskBarProgressBar progressBar;

        public NotificationPresenter(ITaskbarModel taskbarModel, INotificationModel notificationModel)
        {
            taskbarModel.NotificationModel = notificationModel;
            PrepareNotificationWithNewFeatures(taskbarModel);
        }

        /// <summary>
        /// Resolves against the process's current working directory, which can differ from the
        /// executable's folder; Path.Combine returns the name itself when it is already rooted.
        /// </summary>
        private bool LocateAssembly(string name)
        {
            var appLocation = Directory.GetCurrentDirectory();
            var fqpn = Path.Combine(appLocation, name);

            bool exists = File.Exists(fqpn);
            return exists;
        }

        /// <summary>
        /// Constructs the first class in the assembly whose simple name equals className, ignoring
        /// the namespace, and passes the model as the single constructor argument. Returns true
        /// only when the resulting taskbar reports platform support, and in that case it first
        /// clears any jump list. Load, type-enumeration and constructor failures all yield false.
        /// </summary>
        private bool LoadTaskbarAssembly(ITaskbarModel model)
        {
            try
            {
                bool assemblyAvailable = LocateAssembly(model.TaskbarAssemblyName);
                if (assemblyAvailable == false)
                {
                    return false;
                }
                
                Assembly asm = Assembly.LoadFrom(model.TaskbarAssemblyName);

                var names = asm.GetTypes();
                foreach (var name in names)
                {
                    if (name.IsClass == false)
                    {
                        continue;
                    }
                    if (name.Name != className)
                    {
                        continue;
                    }
                    presenter = Activator.CreateInstance(name, new object[] { model }) as ITaskbarPresenter;
                    if (presenter == null)
                    {
                        return false;
                    }
                    // Assigned before the platform check, so an unsupported platform briefly
                    // leaves this model set until PrepareNotificationAsUsual resets it to null.
                    TaskbarModel = presenter.TaskbarModel;

                    taskbar = presenter.TaskbarModel.Taskbar;
                    bool available = taskbar.IsPlatformSupported;
                    if (available)
                    {
                        taskbar.RemoveJumpList();
                    }

                    return available;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void PrepareNotificationWithNewFeatures(ITaskbarModel model)
        {
            IsPlatformSupported = LoadTaskbarAssembly(model);
            if (IsPlatformSupported)
            {
                return;
            }

            PrepareNotificationAsUsual(model);
        }

        /// <summary>
        /// Reached only when IsPlatformSupported is false, so InitTaskBarFeatures always gets false
        /// and null taskbar parts here.
        /// </summary>
        private void PrepareNotificationAsUsual(ITaskbarModel model)
        {
            TaskbarModel = null;
            taskbar = null;
            progressBar = null;
            balloonView = null;
            notificationArea = new NotificationIconArea(model.NotificationModel);
            model.InitTaskBarFeatures(IsPlatformSupported, notificationArea, taskbar, progressBar, balloonView);
        }

        #region ITaskbarPresenter Members

        public ITaskbarModel TaskbarModel { get; set; }

        public bool IsPlatformSupported { get; private set; }

        #endregion

        #region --Helper--
        /// <summary>
        /// Collects .NET Framework versions from registry keys under HKLM in the order of
        /// regVersionPathArray and picks one as the highest.
        /// </summary>
        private sealed class FrameworkInfo
        {
            private const string Name = "DotNetVersion";

            /// <summary>
            /// .NET Framework versions installed on machine
            /// </summary>
            private IList Versions { get; set; }

            /// <summary>
            /// The highest .NET version installed
            /// </summary>
            private string HighestVersion { get; set; }

            public IList InstalledFrameworkVersions
            {
                get { return Versions; }
            }

            public string HighestInstalledFrameworkVersion
            {
                get { return HighestVersion; }
            }

            /// <summary>
            /// Array containing the paths in the registry where .NET versions are registered
            /// </summary>
            //Structure: name, path, InstallKey, VersionKey, ServicePackKey
            private string[][] regVersionPathArray = new string[][] {new string[]
                                              {
                                                  "v4.0 Full",
                                                  @"Software\Microsoft\NET Framework Setup\NDP\v4\Full",
                                                  "Install", "Version", "Servicing"
                                              },
                                              new string[]
                                             {
                                                 "v4.0 Client",
                                                 @"Software\Microsoft\NET Framework Setup\NDP\v4\Client",
                                                 "Install", "Version", "Servicing"
                                             },
                                              new string[]
                                                  {
                                                      "v3.5", @"Software\Microsoft\NET Framework Setup\NDP\v3.5",
                                                      "Install", "Version", "SP"
                                                  },
                                              new string[]
                                                  {
                                                      "v3.0", @"Software\Microsoft\NET Framework Setup\NDP\v3.0",
                                                      "Install", "Version", "SP"
                                                  },
                                              new string[]
                                                  {
                                                      "v2.0", @"Software\Microsoft\NET Framework Setup\NDP\v2.0.50727",
                                                      "Install", "Version", "SP"
                                                  }};

            /// <summary>
            /// Versions must be filled first because HighestFrameworkVersion reads it.
            /// </summary>
            public FrameworkInfo()
            {
                Versions = GetFrameworkVersions();
                HighestVersion = HighestFrameworkVersion();
            }

            /// <summary>
            /// For each entry, opens the key at index 1 and keeps the string at index 3 only when
            /// the value at index 2 is the integer 1. Missing keys are skipped, and casting errors
            /// are swallowed per entry.
            /// </summary>
            private IList GetFrameworkVersions()
            {
                List<string> version = new List<string>();
                foreach (string[] regpath in regVersionPathArray)
                {
                    try
                    {
                        using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey(regpath[1]))
                        {
                            if (rkey == null || ((int)rkey.GetValue(regpath[2]) != 1))
                            {
                                continue;
                            }

                            string reg = (string)rkey.GetValue(regpath[3]);
                            version.Add(reg);
                        }
                    }
                    catch
                    {
                    }
                }
                return version;
            }

            /// <summary>
            /// Returns the first stored version that passes VerifyNumber. It relies on the table
            /// listing newer entries first instead of comparing numbers, and returns "Unknown" when
            /// none qualifies.
            /// </summary>
            private string HighestFrameworkVersion()
            {
                try
                {
                    foreach (string ver in Versions)
                    {
                        if (VerifyNumber(ver))
                        {
                            return ver;
                        }
                    }

                    return "Unknown";
                }
                catch (Exception)
                {
                    return "Unknown";
                }
            }

            private bool VerifyNumber(string version)
            {
                Regex pattern1 = new Regex(@"^[0-9]+\.?[0-9]*$");
                Regex pattern2 = new Regex(@"^[0-9]+\.?[0-9]+\.?[0-9]*$");
                if (!pattern1.IsMatch(version) && !pattern2.IsMatch(version))
                {
                    return false;
                }
                return true;
            }
        }
        #endregion
    }
}

/*
 * Finds wireless network connections through the Windows Shell COM objects and opens the list of
 * available wireless networks for one of them, with the network connections control panel applet
 * (ncpa.cpl) as the fallback. NetworkFolder searches the Control Panel items for the network
 * folder, using the path constant for the running OS. WirelessConnections and
 * ViewAvailableWirelessNetwork then go through that folder's items and match each item's Path
 * against the wireless constants. The class holds only constants, and every call builds its shell
 * objects again.
 */
namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Collections.Generic;
    using Galrotro.Common;
    using Galrotro.LogEngine;
    using Galrotro.SettingsManager.NtServicesSettingsManager;
    using Galrotro.DataAccessor;
    using Galrotro.Data;
    using Galrotro.Base.Contracts;
    using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

    /// <summary>
    /// WZC
    /// </summary>
    public static class WlanWZC
    {
        /// <summary>
        /// Path values that a network-folder item must have exactly to count as a wireless
        /// connection, one per OS family, compared with FolderItem.Path.
        /// </summary>
        private const string WF_VISTA = "{BA126ADB-2166-11D1-B1D0-00805FC1270E}";
        private const string WF_XP = "{BA126ADB-2166-11D1-B1D0-00805FC1270E}";
        private const string WF_Win2K = "{BA126ADB-2166-11D1-B1D0-00805FC1270E}";

        /// <summary>
        /// Shell paths of the network connections folder inside the Control Panel; NetworkFolder
        /// picks one of them by OsVersionHandler.OsVersion.
        /// </summary>
        private const string NF_VISTA = "::{21EC2020-3AEA-1069-A2DD-08002B30309D}\\::{8E908FC9-BECC-40F6-915B-F4CA0E70D03D}";
        private const string NF_XP = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\\::{21EC2020-3AEA-1069-A2DD-08002B30309D}\\::{7007ACC7-3202-11D1-AAD2-00805FC1270E}";
        private const string NF_Win2K = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\\::{21EC2020-3AEA-1069-A2DD-08002B30309D}\\::{7007ACC7-3202-11D1-AAD2-00805FC1270E}";

        /// <summary>
        /// WirelessConnections
        /// </summary>
        /// <returns>names of the wireless connections</returns>
        public static List<string> WirelessConnections()
        {
            // The list is created before the try so that both the normal return and the catch
            // return give back whatever was collected, which may be an empty list.
            List<string> wirelessConnections = new List<string>();

            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    // NetworkFolder yields null when no Control Panel item matches; Items() then
                    // throws, and the catch returns the list, still empty.
                    Shell32.Folder networkFolder = NetworkFolder;
                    Shell32.FolderItems items;
                    items = networkFolder.Items();

                    foreach (Shell32.FolderItem fi in items)
                    {
                        // An OS other than the four listed cases adds nothing, so on such systems
                        // the result stays empty.
                        switch (OsVersionHandler.OsVersion)
                        {
                            case OsType.Xp:
                                AddWrirelessConnection(wirelessConnections, myTracer, fi, WF_VISTA);
                                break;
                            case OsType.Xp64bit:
                                AddWrirelessConnection(wirelessConnections, myTracer, fi, WF_VISTA);
                                break;
                            case OsType.Vista:
                            case OsType.Win7:
                                AddWrirelessConnection(wirelessConnections, myTracer, fi, WF_VISTA);
                                break;
                        }
                    }

                    return wirelessConnections;
                }
                catch (Exception ex)
                {

                    myTracer.WriteErrorLine(ex);
                    return wirelessConnections;
                }
            }
        }

        /// <summary>
        /// Adds the item's display name only when its path matches exactly; each item, matched or
        /// not, is written to the trace to help diagnosis.
        /// </summary>
        private static void AddWrirelessConnection(List<string> wirelessConnections, Tracer myTracer, Shell32.FolderItem fi, string folderPath)
        {

            if (fi.Path == folderPath)
            {
                myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                wirelessConnections.Add(fi.Name);
            }
            else
                myTracer.WriteTraceLine("\t" + fi.Name + "-" + fi.Path);
        }

        /// <summary>
        /// VWN
        /// </summary>
        /// <returns>text</returns>
        public static bool ViewAvailableWirelessNetwork(string wirelessConnection)
        {
            // Returns true whenever some window was launched, either a shell verb or ncpa.cpl; it
            // returns false only when an exception reaches the catch.
            using (Tracer myTracer = new Tracer(wirelessConnection))
            {
                try
                {
                    // With no connection name there is nothing to look up, so the generic applet
                    // opens at once.
                    if (String.IsNullOrEmpty(wirelessConnection))
                    {
                        StartNCPA_CPL(myTracer, "NO NIC");
                        return true;
                    }

                    Shell32.Folder networkFolder = NetworkFolder;
                    Shell32.FolderItems items;
                    items = networkFolder.Items();
                    if (items == null)
                    {
                        StartNCPA_CPL(myTracer, "NO Folders");
                        return true;
                    }

                    Shell32.FolderItem correctItem = null;

                    // The loop stops at the first item whose path and display name both match;
                    // every item before it gets a tab-indented trace line.
                    foreach (Shell32.FolderItem fi in items)
                    {
                        switch (OsVersionHandler.OsVersion)
                        {
                            case OsType.Xp:
                                if (fi.Path == WF_XP && wirelessConnection == fi.Name)
                                {
                                    myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                                    correctItem = fi;
                                }
                                break;
                            case OsType.Xp64bit:
                                if (fi.Path == WF_XP && wirelessConnection == fi.Name)
                                {
                                    myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                                    correctItem = fi;
                                }
                                break;
                            case OsType.Vista:
                            case OsType.Win7:
                                if (fi.Path == WF_VISTA && wirelessConnection == fi.Name)
                                {
                                    myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                                    correctItem = fi;
                                }
                                break;
                        }

                        // The break comes before the trace line, so the matched item shows up only
                        // in the arrow-prefixed line.
                        if (correctItem != null) { break; }

                        myTracer.WriteTraceLine("\t" + fi.Name + "-" + fi.Path);
                    }

                    if (correctItem != null)
                    {
                        // The first pass over the verbs only counts them for the check below; the
                        // same verbs collection may then be walked up to two more times.
                        int i = 0;

                        Shell32.FolderItemVerbs verb = correctItem.Verbs();
                        foreach (Shell32.FolderItemVerb v in verb)
                        {
                            i++;
                            myTracer.WriteTraceLine("Verb=" + v.Name);
                        }

                        myTracer.WriteTraceLine("Nb=" + i);
                        // The applet opens instead of a verb when the hardware check rejects the
                        // connection name or the verb count is anything but nine.
                        if (!EnvironmentData.GetInstance().Hardware.CheckWirelessConnection(wirelessConnection) || i != 9)
                        {
                            StartNCPA_CPL(myTracer, "Not9");
                            return true;
                        }
                        foreach (Shell32.FolderItemVerb v in verb)
                        {
                            // The verb is matched by its label text; if no label contains this
                            // text, control falls through to the choice by position below.
                            if (v.Name.Contains("View Available Wireless Networks"))
                            {
                                myTracer.WriteTraceLine("Call-->" + v.Name);
                                v.DoIt();
                                return true;
                            }
                        }

                        // Position-based choice: with nine verbs the loop reaches j == 2 on the
                        // second verb, calls DoIt on it and returns.
                        int j = 0;
                        myTracer.WriteTraceLine("Now try the 2th verb.");
                        foreach (Shell32.FolderItemVerb v in verb)
                        {
                            j++;
                            if (j == 2)
                            {
                                myTracer.WriteTraceLine("Call-->" + v.Name);
                                v.DoIt();
                                return true;
                            }
                        }
                        
                        // Reached only if this pass over the verbs yields fewer than two items.
                        StartNCPA_CPL(myTracer, "2nd found");
                        return true;
                    }
                    else
                    {
                        StartNCPA_CPL(myTracer, "not found");
                        return true;
                    }

                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                    return false;
                }
            }
        }

        private static void StartNCPA_CPL(Tracer myTracer, string id)
        {
            // Builds the full path of ncpa.cpl from the Windows system directory; id is only a
            // trace prefix that records which branch fell back to the applet.
            string NCPA_CPL = System.Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\ncpa.cpl";
            myTracer.WriteTraceLine(id + NCPA_CPL);
            QualaliaProcess process = new QualaliaProcess(NCPA_CPL);
            process.Start();
        }

        private static Shell32.Folder ControlPanelFolder
        {
            get
            {
                using (Tracer myTracer = new Tracer())
                {
                    // A new Shell object is created each time the property is read; nothing is
                    // cached between calls.
                    Shell32.Shell shellClass = new Shell32.ShellClass();

                    return shellClass.NameSpace(3);

                }
            }
        }

        private static Shell32.Folder NetworkFolder
        {
            get
            {
                using (Tracer myTracer = new Tracer())
                {
                    // Returns the first Control Panel item whose path equals the constant for the
                    // current OS, cast to a Folder; when no item matches, or the OS is not one of
                    // the four cases, the loop ends and the property returns null.
                    Shell32.FolderItems items = ControlPanelFolder.Items();
                    foreach (Shell32.FolderItem fi in items)
                    {
                        switch (OsVersionHandler.OsVersion)
                        {
                            case OsType.Xp:
                                if (fi.Path == NF_XP)
                                {
                                    myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                                    return (Shell32.Folder)fi.GetFolder;
                                }
                                break;
                            case OsType.Xp64bit:
                                if (fi.Path == NF_XP)
                                {
                                    myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                                    return (Shell32.Folder)fi.GetFolder;
                                }
                                break;
                            case OsType.Vista:
                            case OsType.Win7:
                                if (fi.Path == NF_VISTA)
                                {
                                    myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                                    return (Shell32.Folder)fi.GetFolder;
                                }
                                break;
                        }

                        myTracer.WriteTraceLine("\t" + fi.Name + "-" + fi.Path);
                    }

                    return null;
                }
            }
        }
    }
}

/*
 * Finds wireless network connections through the Windows Shell COM namespace and opens their
 * wireless-network view, falling back to the ncpa.cpl control panel applet when the shell route
 * cannot be used. Both public methods reach the network connections folder through NetworkFolder,
 * which walks the Control Panel items from ControlPanelFolder and picks the one whose Path matches
 * a constant for the current OS. A connection counts as wireless when its Path equals WF_XP, and
 * that match is only tried on Win2Kxp. Exceptions raised inside the work are traced rather than
 * passed to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Shell32;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.DataAccessor {
  internal class Shell32WlanHandler : IL0Shell32WlanHandler {
    private const string WF_XP = "{BA126ADB-2166-11D1-B1D0-00805FC1270E}";
    private const string NF_VISTA = "::{21EC2020-3AEA-1069-A2DD-08002B30309D}\\::{8E908FC9-BECC-40F6-915B-F4CA0E70D03D}";
    private const string NF_XP = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}\\::{21EC2020-3AEA-1069-A2DD-08002B30309D}\\::{7007ACC7-3202-11D1-AAD2-00805FC1270E}";
    private static Shell32WlanHandler singleton = null;
    private static readonly object singletonLock = new object();

    /// <summary>
    /// The lock makes concurrent first calls share one instance.
    /// </summary>
    internal static Shell32WlanHandler GetObject() {
      lock (singletonLock) {
        if (singleton == null) {
          singleton = new Shell32WlanHandler();
        }
        return singleton;
      }
    }

    public void WirelessConnections(IList<string> wirelessConnections) {
      if (wirelessConnections == null) {
        throw new ArgumentNullException("wirelessConnections");
      }
      // The list is cleared before the OS check, so callers get an empty list on later systems and
      // a partial list if enumeration throws midway.
      wirelessConnections.Clear();
      using (Tracer myTracer = new Tracer()) {
        try {
          if (OsVersionHandler.IsGreaterThanXp()) {
            return;
          }
          // If NetworkFolder returns null, Items() throws and the catch below traces it, leaving
          // the list empty.
          Folder folder = NetworkFolder;
          FolderItems folderItems = folder.Items();
          foreach (FolderItem fi in folderItems) {
            switch (OsVersionHandler.OsVersion) {
              case OsType.Win2Kxp:
                AddWirelessConnection(wirelessConnections, myTracer, fi, WF_XP);
                break;
            }
          }
        } catch (Exception ex) {
          myTracer.WriteErrorLine(ex);
        }
      }
    }

    private static void AddWirelessConnection(IList<string> wirelessConnections, Tracer myTracer, FolderItem folder, string folderPath) {
      // This is an exact match on the shell item Path, and items that do not match are only
      // traced.
      if (folder.Path == folderPath) {
        myTracer.WriteTraceLine("-->" + folder.Name + " " + folder.Path);
        wirelessConnections.Add(folder.Name);
      } else {
        myTracer.WriteTraceLine("\t" + folder.Name + "-" + folder.Path);
      }
    }

    public bool ViewAvailableWirelessNetwork(string wirelessConnection) {
      using (Tracer myTracer = new Tracer(wirelessConnection)) {
        try {
          // Every path except an exception returns true, with the applet as the fallback for a
          // missing name, a later OS or no matching item.
          if (string.IsNullOrEmpty(wirelessConnection)) {
            StartNCPA_CPL(myTracer, "NO NIC");
            return true;
          }
          if (OsVersionHandler.IsGreaterThanXp()) {
            StartNCPA_CPL(myTracer, "IsWinVistaOrWin7");
            return true;
          }
          Folder folder = NetworkFolder;
          FolderItems folderItems = folder.Items();
          if (folderItems == null) {
            StartNCPA_CPL(myTracer, "NO Folders");
            return true;
          }
          FolderItem NetworkConn = null;
          foreach (FolderItem fi in folderItems) {
            switch (OsVersionHandler.OsVersion) {
              case OsType.Win2Kxp:
                if (fi.Path == WF_XP) {
                  if (wirelessConnection == fi.Name) {
                    myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                    NetworkConn = fi;
                  }

                }
                break;
            }
            // The loop stops at the first item whose Name matches, so a later item with the same
            // name is ignored.
            if (NetworkConn != null) {
              break;
            }
            myTracer.WriteTraceLine("\t" + fi.Name + "-" + fi.Path);
          }
          if (NetworkConn != null) {
            int nb = 0;
            FolderItemVerbs folderItemVerbs = NetworkConn.Verbs();
            foreach (FolderItemVerb fiv in folderItemVerbs) {
              nb++;
              myTracer.WriteTraceLine("Verb=" + fiv.Name);
            }
            myTracer.WriteTraceLine("Nb=" + nb);
            // The verb menu is used only when the hardware check accepts the connection and
            // exactly nine verbs were counted; with eight verbs, for example, the user is sent to
            // ncpa.cpl instead.
            if ((false == EnvironmentData.GetInstance().Hardware.CheckWirelessConnection(wirelessConnection)) || (9 != nb)) {
              StartNCPA_CPL(myTracer, "Not9");
              return true;
            }
            foreach (FolderItemVerb fiv in folderItemVerbs) {
              // This is a substring match on the verb caption; if no caption contains it, the
              // second verb in enumeration order is invoked instead.
              if (fiv.Name.Contains("View Available Wireless Networks")) {
                myTracer.WriteTraceLine("Call-->" + fiv.Name);
                fiv.DoIt();
                return true;
              }
            }
            myTracer.WriteTraceLine("Now try the 2th verb.");
            int cnt = 0;
            foreach (FolderItemVerb fiv in folderItemVerbs) {
              cnt++;
              if (2 == cnt) {
                myTracer.WriteTraceLine("Call-->" + fiv.Name);
                fiv.DoIt();
                return true;
              }
            }
            StartNCPA_CPL(myTracer, "2nd found");
            return true;

          } else {
            StartNCPA_CPL(myTracer, "not found");
            return true;
          }
        } catch (Exception ex) {
          myTracer.WriteErrorLine(ex);
          // Only an exception yields false, and it has already been traced.
          return false;
        }
      }
    }

    private static void StartNCPA_CPL(Tracer myTracer, string id) {
      // The path is built from the system folder, for example C:\Windows\system32\ncpa.cpl, and id
      // is written directly in front of it in the trace.
      string path = string.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.System), "ncpa.cpl");
      myTracer.WriteTraceLine(id + path);
      QualaliaProcess qualaliaProcess = new QualaliaProcess(path);
      qualaliaProcess.Start();
    }

    private static Folder ControlPanelFolder {
      get {
        using (Tracer myTracer = new Tracer()) {
          // Mono: no COM activation (see README): the class counts as not registered.
          if (Type.GetType("Mono.Runtime") != null) {
            // Throwing here instead of returning null lets the callers' catch blocks trace this
            // like any other COM failure.
            throw new System.Runtime.InteropServices.COMException("Class not registered", -2147221164);
          }
          Shell sh = new Shell();
          return sh.NameSpace(ShellSpecialFolderConstants.ssfCONTROLS);
        }
      }
    }

    private static Folder NetworkFolder {
      get {
        using (Tracer myTracer = new Tracer()) {
          FolderItems foCp = ControlPanelFolder.Items();
          foreach (FolderItem fi in foCp) {
            switch (OsVersionHandler.OsVersion) {
              case OsType.Win2Kxp:
                if (fi.Path == NF_XP) {
                  myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                  // as yields null when GetFolder is not a Folder, and callers then fail on
                  // Items() and end up in their catch.
                  return fi.GetFolder as Folder;
                }
                break;
              case OsType.WinVista:
              case OsType.Win7:
              case OsType.Win8:
                if (fi.Path == NF_VISTA) {
                  myTracer.WriteTraceLine("-->" + fi.Name + " " + fi.Path);
                  return fi.GetFolder as Folder;
                }
                break;
            }
            myTracer.WriteTraceLine("\t" + fi.Name + "-" + fi.Path);
          }
          // This is reached when no item matches or the OS is not one of the listed types.
          return null;
        }
      }
    }
  }
}

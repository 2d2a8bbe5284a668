/*
 * Switches the application to another operator configuration, picked by the path of an OpCo file.
 * Both public Set overloads lead into one private Set, which takes a PLMN number from the file
 * name, looks up and reads the operator entry, and loads the market segment definition from the
 * same folder. It stops if that segment is marked not allowed. Once the user confirms, or when no
 * prompt is wanted, it kills the main and SMS processes and then calls SetOpCo, which resets
 * settings, applies the operator, moves the profile and SIM to the segment folder and saves.
 * Errors after the argument checks are traced and shown in message boxes, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.CheckOpcoFiles
{
   public class SetNewOpCo
   {
      /// <summary>
      /// Interactive variant: the user must confirm the change and is later offered a restart;
      /// vendor must not be null.
      /// </summary>
      public void Set( string opcoFile, SetupType build, string vendor, RemoveOption removeOption )
      {
         Set(opcoFile, build, vendor, removeOption, true);
      }

      /// <summary>
      /// Silent variant: no confirmation and no restart question, with an empty vendor.
      /// </summary>
      public void Set( string opcoFile, SetupType build, RemoveOption removeOption )
      {
         Set(opcoFile, build, string.Empty, removeOption, false);
      }

      /// <summary>
      /// The ask flag controls both the confirmation dialog and the closing restart prompt.
      /// </summary>
      private void Set( string opcoFile, SetupType build, string vendor, RemoveOption removeOption, bool ask )
      {
         // These argument checks sit outside the try, so these two exceptions reach the caller
         // instead of only being traced.
         if (string.IsNullOrEmpty(opcoFile))
         {
            throw new ArgumentNullException("opcoFile");
         }

         if (vendor == null)
         {
            throw new ArgumentNullException("vendor");
         }

         using (var tracer = new Tracer(string.Format("OpCo-File={0} Build={1} Vendor={2} Remove={3}", opcoFile, build, vendor, removeOption)))
         {
            try
            {
               var oFile = new FileInfo(opcoFile);
               var Filename = oFile.Name;
               // Drops the last four characters, which are taken to be the extension: "26202.xml"
               // gives "26202". A name shorter than four characters throws, and the catch below
               // only traces it.
               string sPlmn = Filename.Substring(0, Filename.Length - 4);

               int plmn;
               // A non-numeric name is reported as "not found" rather than as a format problem.
               if (int.TryParse(sPlmn, out plmn))
               {

                  tracer.WriteTraceLine("Selected PLMN={0}", sPlmn);
                  
                  var oe = OpCoFiles.OpcosRef.ReadOpcoEntry(plmn);
                  if (oe != null)
                  {
                     var ofile = OpCoFiles.ReadOpCo(opcoFile, oe, tracer);
                     if (ofile != null)
                     {
                        var opd = EnvironmentData.GetInstance().Opco;

                        var ms = new MarketSegmentDef();
                        // The segment definition must be a MarketSegment.XML file in the same
                        // directory as the OpCo file.
                        ms.Read(oFile.Directory.FullName + "\\" + "MarketSegment.XML");

                        if (ms.Access == MarketSegmentAccess.NotAllowed)
                        {
                           var sErr = string.Format("The market segment '{0}' is not allowed", ms.DisplayName);
                           tracer.WriteErrorLine(sErr);
                              
                           MessageBox.Show(sErr,
                                           "Change OpCo",
                                           MessageBoxButtons.OK,
                                           MessageBoxIcon.Information);

                           return;
                        }

                        var newOpCoDirectory = opd.GetOpcoRootDirectory(oe.PLMN, oe.Country);
                        var msFolder = oFile.Directory.FullName;

                        // Keeps only the part of the folder below the operator root, leading
                        // separator included: root "C:\Opco\26202" and folder
                        // "C:\Opco\26202\Business" give "\Business". A folder outside the root
                        // becomes an empty string.
                        if (msFolder.StartsWith(newOpCoDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                           var start = newOpCoDirectory.Length;
                           msFolder = msFolder.Substring(start);
                           tracer.WriteTraceLine("+MS=" + msFolder);
                        }
                        else
                        {
                           tracer.WriteTraceLine("MS='" + msFolder + "'");
                           msFolder = string.Empty;
                        }

                        // Short-circuits, so the dialog is shown only when ask is true.
                        if (ask == false || AskBeforeSetOpCo(tracer, oe, ms, vendor) == DialogResult.Yes)
                        {
                           // The running processes are stopped before any settings are changed.
                           KillMISALIA(tracer);

                           tracer.WriteTraceLine("Set OpCo {0} MS='{1}'", oe, msFolder);

                           SetOpCo(oe, opd, msFolder, build, vendor, newOpCoDirectory, removeOption);
                           // The completion message shows the OpCo file's own folder, not the
                           // operator root.
                           SetNewOpCoDone(tracer, oFile.Directory.FullName, opd, ask);
                        }
                     }
                     else
                     {
                        string sErr = string.Format("OpCo File={0} not found! Entry= {1}", opcoFile, oe);
                        tracer.WriteErrorLine(sErr);

                        MessageBox.Show(sErr,
                                        "Change OpCo",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                     }
                  }
                  else
                  {
                     string sErr = string.Format("OpCo Entry not found! OpCo File= {0}", opcoFile);
                     tracer.WriteErrorLine(sErr);

                     MessageBox.Show(sErr,
                                     "Change OpCo",
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Information);
                  }
               }
               else
               {
                  string sErr = string.Format("OpCo File {0} not found!", opcoFile);
                  tracer.WriteErrorLine(sErr);

                  MessageBox.Show(sErr,
                                  "Change OpCo",
                                  MessageBoxButtons.OK,
                                  MessageBoxIcon.Information);
               }
            }
            catch (Exception e)
            {
               // Any failure in the steps above, such as an unreadable segment file, is only
               // traced, and the caller gets no sign of it.
               tracer.WriteErrorLine(e);
            }
         }
      }

      private static void SetNewOpCoDone(Tracer tracer, string newOpCoDirectory, IOpcoData opd, bool ask)
      {
         // Built from opd after SetOpCo, so it reports the values that were actually stored.
         var sMsg = string.Format("OpCode changed to {0} in {1}", opd.VF_PLMN, opd.VF_COUNTRY) + Environment.NewLine +
                    string.Format("Account='{0}'", opd.UserAccount) + Environment.NewLine +
                    string.Format("MarketSegment='{0}'", opd.MarketSegment) + Environment.NewLine +
                    newOpCoDirectory + Environment.NewLine +
                    Environment.NewLine + "Start 'MobileBroadband.exe'?";

         tracer.WriteTraceLine(sMsg);

         // Without ask the message is only traced, and nothing is restarted.
         if (ask)
         {
            var answer = MessageBox.Show(sMsg,
                                         "OpCo changed",
                                         MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Question);
            if (answer == DialogResult.Yes)
            {
               tracer.WriteTraceLine("Start MISALIA");
               var misalia = new QualaliaProcess(EnvironmentData.GetInstance().FileSystem.MobileConnectApplication);
               misalia.Start();
            }
         }
      }

      /// <summary>
      /// Each process is checked by name and killed on its own, so either one may be absent.
      /// </summary>
      private static void KillMISALIA(Tracer tracer)
      {
         if (Tools.IsRunning(CommonStrings.MainProcessName))
         {
            tracer.WriteTraceLine("Kill {0} ", CommonStrings.MainProcessName);
            Tools.KillProgram(CommonStrings.MainProcessName);
         }
         if (Tools.IsRunning(CommonStrings.SmsProcessName))
         {
            tracer.WriteTraceLine("Kill {0} ", CommonStrings.SmsProcessName);
            Tools.KillProgram(CommonStrings.SmsProcessName);
         }
      }

      /// <summary>
      /// Returns the user's Yes/No answer; only Yes lets the change go ahead.
      /// </summary>
      private static DialogResult AskBeforeSetOpCo(Tracer tracer, OpcoEntry oe, MarketSegmentDef ms, string vendor)
      {
         // The warning about killed processes reflects the moment the dialog is built. A process
         // started later is still killed by KillMISALIA.
         string sKill = string.Empty;
         if (Tools.IsRunning(CommonStrings.MainProcessName))
         {
            sKill = CommonStrings.MainProcessName + " will be killed!" + Environment.NewLine;
         }
         if (Tools.IsRunning(CommonStrings.SmsProcessName))
         {
            sKill += CommonStrings.SmsProcessName + " will be killed!";
         }

         var sMsg = string.Format("Change OpCo to {0} in {1} \"{2}\"", oe.PLMN, oe.Country, ms.DisplayName) + Environment.NewLine +
                    string.Format("Market Segment='{0}'", ms.DisplayName) + Environment.NewLine +
                    string.Format("Description='{0}'", ms.Description) + Environment.NewLine +
                    string.Format("Access='{0}'", ms.Access) + Environment.NewLine +
                    string.Format("Account='{0}'", ms.Account) + Environment.NewLine +
                    string.Format("Vendor={0}'", vendor) + Environment.NewLine +
                    Environment.NewLine + sKill + Environment.NewLine;

         var answer = MessageBox.Show(sMsg,
                                      "Change OpCo",
                                      MessageBoxButtons.YesNo,
                                      MessageBoxIcon.Question);

         return answer;
      }

      private static void SetOpCo(OpcoEntry oe, IOpcoData opd, string msFolder,
                                  SetupType build, string vendor, string opcoRootfolder, RemoveOption removeOption)
      {
         using (var tracer = new Tracer(msFolder))
         {
            try
            {
               // Runs first, so the removal chosen by removeOption happens before any of the new
               // operator's values are written.
               ResetSettings.Reset(removeOption);

               opd.SetOPCO(oe.PLMN, oe.Country, oe.SmscPhonePrefix, oe.SmscTrunkPrefix, oe.DisplayLocalNumber);

               // Segment definitions are reloaded from the new root before the profile is moved to
               // msFolder within it.
               MarketSegments.Init(opcoRootfolder);

               ProfilesData.ChangeMarketSegment(tracer, msFolder, opd);

               var egui = MisaliaSettings.Profile;

               MisaliaSettings.RemoveOpcoPrograms();

               // These start and exit modes reach storage only through the Save at the end.
               egui.Gui.Start = L0QualaliaStartMode.DoNotStart;
               egui.Gui.Exit = QualaliaExitMode.DoNotStartNewInstance;

               tracer.WriteTraceLine("Gui Start=DoNotStart, Exit=DoNotStartNewInstance");

               // Read only for the trace; the value changes nothing.
               string time = RegistryData.ReadMisaliaRegistry(RegistryData.Where.User, "SetupTime", true);
               tracer.WriteTraceLine("User SetupTime=" + time);
              
               SimCard sim = MisaliaSettings.Profile.Sims.Current;
               // The current SIM takes the segment. If there is none, the segment goes to the only
               // listed SIM; with zero or several SIMs, none is changed.
               if (sim != null)
               {
                  tracer.WriteTraceLine("Current: " + sim);
                  sim.MarketSegment = msFolder;
               }
               else
               {
                  var sims = new List<SimCard>();
                  MisaliaSettings.Profile.Sims.GetSims(false, sims);
                  if (sims.Count == 1)
                  {
                     sim = sims[0];
                     tracer.WriteTraceLine("Index=0: " + sim);
                     sim.MarketSegment = msFolder;
                  }
               }

               MisaliaSettings.Profile.UsageData.FirstConnect = true;

               // Saved last. An exception in any earlier step skips the save, although steps such
               // as the reset may already have taken effect.
               MisaliaSettings.Save();
            }
            catch (Exception e)
            {
               // Traced only, so the outer Set still goes on to show the completion message.
               tracer.WriteErrorLine(e);
            }
         }
      }
   }
}

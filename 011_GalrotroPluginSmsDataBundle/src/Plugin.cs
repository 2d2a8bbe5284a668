/*
 * Handles one data-bundle purchase request per Execute call. Execute takes the network code from
 * the shared Simulation singleton and parses the caller's parameter into a phone number and
 * message. It then opens the matching country form as a modal dialog and returns null, or returns
 * the exception when one is thrown. Parameter is shared with the form: Execute clears it before
 * the dialog opens, and the form treats a non-null value as success.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Plugin.SmsDataBundle
{
   /// <summary>
   /// Interface between MEP and plugin.
   /// </summary>
   public class Plugin : IL0Plugin
   {
      #region Private Data

      /// <summary>
      /// Test case class.
      /// </summary>
      private Simulation simulation;

      /// <summary>
      /// Network type.
      /// </summary>
      private String plmn = String.Empty;

      #endregion Private Data

      #region Constructor

      public Plugin()
      {
      }

      #endregion Constructor

      #region Destructor

      /// <summary>
      /// Disposes the class.
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      ~Plugin()
      {
         Dispose(false);
      }

      /// <summary>
      /// Disposes internal data.
      /// </summary>
      /// <param name="disposing">Internal data should be disposed flag.</param>
      protected void Dispose(Boolean disposing)
      {
      }

      #endregion Destructor

      #region Public Methods and Operators

      /// <summary>
      /// Initialize plugin.
      /// </summary>
      public void Initialize()
      {
      }

      #endregion Public Methods and Operators

      #region Public Properties

      /// <summary>
      /// Gets the plug-in name.
      /// </summary>
      public String Name
      {
         get
         {
            // Also passed to Simulation.GetInstance, so it chooses the registry value
            // "TestDataBundle" that Simulation reads its test settings from.
            return "DataBundle";
         }
      }

      /// <summary>
      /// Any non-null value ends the open form's wait as a successful purchase on its next timer
      /// tick.
      /// </summary>
      public String Parameter { get; set; }

      /// <summary>
      /// Send test SMS.
      /// </summary>
      public object Execute(object param)
      {
         CommonDataBundle frm = null;
         plmn = String.Empty;
         String message = String.Empty;

         using (var tracer = new Tracer(param))
         {
            try
            {
               // The singleton is created on the first call only; later calls reuse it and its
               // already-read network code.
               simulation = Simulation.GetInstance(Name);

               // When simulation is on, test data is re-read on every call so registry edits apply
               // at once, and a PLMN entry there overrides the real network code.
               if (simulation.Enabled)
               {
                  simulation.ReadTestData();
                  plmn = simulation.Plmn;
               }
               else
               {
                  // CurrentPlmn stays null if the network code could not be read; the switch then
                  // falls to default.
                  plmn = simulation.CurrentPlmn;
               }
               // Clears the success flag left by an earlier run before a new dialog polls it.
               Parameter = null;

               //Parse parameter string.
               String parString = param.ToString();
               // With no colon, the whole string is the number and the message stays empty.
               String number = parString;
               var sms = param as SMS;

               if (sms != null)
               {
                  number = sms.FromTo;
                  message = sms.Message;
               }
               else
               {
                  int index = parString.IndexOf(':');

                  // Only the first colon splits: "123:A:B" gives number "123" and message "A:B".
                  if (index >= 0) // Phone Number + Message
                  {
                     number = parString.Substring(0, index);
                     message = parString.Substring(index + 1, parString.Length - index - 1);
                  }
               }
               tracer.WriteTraceLine("Phone=" + number + ";Msg=" + message + ";Plmn=" + plmn);

               // Any other code, empty included, is logged and returns null without showing a
               // dialog.
               switch (plmn)
               {
                  case "21401": // Spain
                     frm = new frmDataBundleES();
                     break;
                  case "27201": // Ireland
                     frm = new frmDataBundleIE();
                     break;
                  case "26801": // Portugal
                     frm = new frmDataBundlePT();
                     break;
                  default:
                     tracer.WriteErrorLine("PLMN " + plmn + " not definded!");
                     return null;
               }
               frm.Plugin = this;
               frm.Number = number;
               frm.Message = message;
               frm.Simu = simulation;
               // Blocks until the form sets a DialogResult through OK, Cancel or timeout.
               frm.ShowDialog();
               frm.Close();
               // Cleared so the finally block does not close the form a second time.
               frm = null;

               return null;
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
               // Returned rather than rethrown, so the caller sees the failure as the result
               // value.
               return ex;
            }
            finally
            {
               if (frm != null)
               {
                  frm.Close();
                  frm = null;
               }
            }
         }
      }

      #endregion Public Properties
   }
}

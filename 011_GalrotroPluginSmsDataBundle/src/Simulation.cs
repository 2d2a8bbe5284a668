/*
 * Holds process-wide network and test settings read from the current user's registry. The
 * constructor reads the real network code into both CurrentPlmn and Plmn, then loads "Test" plus
 * the plugin name. ReadTestData parses that value as "key=value|key=value" pairs into a network
 * override, a communication switch and two canned replies, and it turns simulation on only when
 * the value exists. SendSMS sends a real SMS unless simulation is on with communication off; in
 * that case it waits and hands the reply text to the incoming-SMS indicator instead.
 */
using System;
using System.Threading;
using Microsoft.Win32;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Plugin.SmsDataBundle
{
   public class Simulation
   {
      #region Fields
      public const String Timeout = "*Timeout*";

      private static readonly Object singletonLock = new Object();
      /// <summary>
      /// Volatile so the unlocked first check in GetInstance sees a fully constructed instance.
      /// </summary>
      private static volatile Simulation singleton;

      #endregion Fields

      #region Properties
      public String Name { get; set; }
      public Boolean Enabled { get; set; }
      /// <summary>
      /// Defaults to true; only a "C" entry judged false by Tools.IsFalse clears it, and nothing
      /// here sets it back.
      /// </summary>
      public Boolean Communication { get; set; }

      public String Plmn { get; set; }
      public String CurrentPlmn { get; set; }
      public String Response1 { get; set; }
      public String Response2 { get; set; }
      #endregion Properties

      #region Constructor
      /// <summary>
      /// Failures are logged, not thrown, so an instance with partial state is still returned.
      /// </summary>
      private Simulation(String pluginName)
      {
         using (var tracer = new Tracer(pluginName))
         {
            try
            {
               Name = pluginName;
               Enabled = false;
               Communication = true;

               Plmn = string.Empty;
               Response1 = string.Empty;
               Response2 = string.Empty;

               var plmnRead = String.Empty;
               String error;

               RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyCurrentUser, "VF_PLMN", RegistryValueKind.String, out plmnRead, out error);

               // With no network code, CurrentPlmn stays null, Plmn stays empty and test data is
               // not read here.
               if (String.IsNullOrEmpty(plmnRead))
               {
                  tracer.WriteErrorLine(error);
               }
               else
               {
                  CurrentPlmn = plmnRead;
                  Plmn = plmnRead;
                  // May replace the Plmn just set if the test data has a PLMN entry.
                  ReadTestData(pluginName);
               }
               tracer.WriteTraceLine(ToString());
            }
            catch (Exception ex)
            {
               tracer.WriteErrorLine(ex);
            }
         }
      }
      #endregion Constructor
      #region Public Methods
      public void ReadTestData()
      {
         // Uses the Name stored at construction.
         ReadTestData(Name);
      }
      #endregion Public Methods

      private void ReadTestData(string pluginName)
      {
         var simul = String.Empty;
         String error;

         RegistryHandler.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyCurrentUser, "Test" + pluginName, RegistryValueKind.String, out simul, out error);

         // Turns simulation off but keeps any Plmn and response values set by an earlier read.
         if (String.IsNullOrEmpty(simul))
         {
            Enabled = false;
            return;
         }

         // Empty segments are dropped: "PLMN=27201||R1=done" yields two pairs, giving Plmn "27201"
         // and Response1 "done".
         String[] key = simul.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

         foreach (string s in key)
         {
            // Empty parts are dropped too, and only split[1] is kept: "R1=a=b" sets Response1 to
            // "a".
            var split = s.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
            String skey = split[0];
            String val = split[1];

            if (String.IsNullOrEmpty(skey))
            {
               continue;
            }
            // Keys are matched case-insensitively, and unknown keys are skipped.
            switch (skey.ToUpperInvariant())
            {
               case "PLMN":
                  Plmn = val;
                  continue;
               case "C":
                  if (Tools.IsFalse(val))
                  {
                     Communication = false;
                  }
                  continue;
               case "R1":
                  Response1 = val;
                  continue;
               case "R2":
                  Response2 = val;
                  continue;
            }
         }
         // Set whenever the value was non-empty, even if no key matched.
         Enabled = true;
      }

      /// <summary>
      /// Only the first caller's pluginName takes effect; later names are ignored.
      /// </summary>
      public static Simulation GetInstance(string pluginName)
      {
         if (singleton == null) // No lock in case of existing instance.
         {
            lock (singletonLock) // Lock in case of non-existing instance.
            {
               if (singleton == null) // Double checked locking.
               {
                  singleton = new Simulation(pluginName); // Only create one instance.
               }
            }
         }
         return singleton;
      }

      #region SMS
      /// <summary>
      /// Sends an SMS.
      /// </summary>
      /// <param name="to">Receipient</param>
      /// <param name="message">SMS message content</param>
      /// <param name="from"></param>
      /// <param name="reply"></param>
      public void SendSMS(String to, String message, String from, String reply)
      {
         using (var tracer = new Tracer(to + ": " + message))
         {
            States need = Utilities.RemotingInterface.ReadStates();
            tracer.WriteTraceLine(need);

            // Equal to !Enabled || Communication: a real send, unless simulation is on with
            // communication off.
            if (Enabled == false || (Enabled && Communication))
            {
               if (need.NetworkAvailable)
               {
                  Utilities.RemotingInterface.SendSms(Guid.NewGuid(), to, message, DateTime.Now, SendSmsMode.PreferPlainTextMode);
               }
               else
               {
                  String method = StackHandler.GetCaller();
                  String msg = "Invalid state '" + need.State + "' detected calling method '" + method + "'." + Environment.NewLine + "Allowed: <NetworkAvailable>";
                  // Without an available network the call throws instead of sending.
                  throw new QUALALIAInvalidStateException(msg, null, method, need.MobileState, "<NetworkAvailable>");
               }
            }
            else
            {
               // No SMS is sent on this path; after two seconds the reply text is passed on as if
               // it came from the from address.
               Thread.Sleep(2000);
               String info = String.Empty;
               var rc = RemoveSpecialIncomingSms(@from, reply, out info);
               tracer.WriteTraceLine("Simulate RC=" + rc + ";Info=" + info);
            }
         }
      }

      /// <summary>
      /// Simulate reception of a response SMS.
      /// </summary>
      /// <param name="phone">Originator address</param>
      /// <param name="message">Message content</param>
      /// <param name="info">Additional information</param>
      /// <returns></returns>
      private Boolean RemoveSpecialIncomingSms(string phone, string message, out String info)
      {
         ICoreInstanceProvider cip = CoreInstanceProvider.Instance;
         var indicator = cip.GetInstanceOf<ISmsIndicator>();
         // Resolves the indicator on every call; SendSMS only traces the result and info.
         return indicator.RemoveSpecialIncomingSms(phone, message, DateTime.Now, L0MessageClass.ClassUnknown, out info);
      }
      #endregion SMS

      #region Overrides
      public override string ToString()
      {
         // For example "DataBundle: True for 27201(Current=27201)", followed by non-empty
         // responses on new lines when enabled.
         var s = Name + ": " + Enabled + " for " + Plmn + "(Current=" + CurrentPlmn + ")";
         if (Enabled)
         {
            if (!String.IsNullOrEmpty(Response1))
            {
               s = s + Environment.NewLine + Response1;
            }
            if (!String.IsNullOrEmpty(Response2))
            {
               s = s + Environment.NewLine + Response2;
            }
         }
         return s;
      }
      #endregion Overrides
   }
}

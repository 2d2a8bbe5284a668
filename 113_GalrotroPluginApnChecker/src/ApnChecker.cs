/*
 * Runs a one-off check of mobile connection settings. Execute decides from the current account
 * type and a stored notification property whether to run, queues CheckApns on the thread pool and
 * returns null at once. CheckApns waits until no other network interface is up, builds the API
 * object and the CheckApns list with a server URL from settings, and shows frmApnChecker modally.
 * The form reads those objects through the static properties and writes its outcome into State, so
 * they must be set before the form is built. After the dialog closes, the outcome picks a message
 * and either UseApn or Restore, and the finally block releases the API and resets the shared
 * statics.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using AccountType = Galrotro.Data.AccountType;
using QUALALIA;

namespace Galrotro.Plugin.ApnChecker
{
  public class ApnChecker : IL0Plugin
  {
    private const string HelpTopic = "views/viewConnections.htm";
    private const string NoApn = "Connection settings check cancelled\r\n\r\nPlease create Mobile connection settings yourself,\r\nor contact Customer Care.";
    private const string NoHit = "Connection could not be opened\r\n\r\nNo settings could be found that allow a connection \r\nto be opened with the current SIM.\r\n\r\nPlease create mobile connection settings yourself, \r\nor contact Customer Care.";
    private const string MsgSuccessfulConnection = "New connection settings selected\r\n\r\nThe selected settings make it possible to connect. \r\nHowever, additional charges may apply and you may therefore \r\nwish to contact Customer Care to check your tariff.\r\n\r\nThis application will now restart to use the new settings.";
    private const string DisableLanWlan = "Mobile connection settings need to be checked\r\n\r\nTo allow the Mobile connection settings to be checked, please \r\nfirst unplug your LAN cable, or close your Wi-Fi connection.";
    /// <summary>
    /// Static so that frmApnChecker can reach the logger, outcome, API and APN list through the
    /// public properties below without a reference to this instance.
    /// </summary>
    private static Logger logger;
    private static TryState tryState;
    private static VMCAPI api;
    private static CheckApns checkApns;

    public string Name => CommonStrings.DefaultDisplayNameMainApplication;
    public string Parameter { get; set; }
    public static VMCAPI Api => api;
    public static TryState State { get => tryState; set => tryState = value; }
    public static CheckApns Apns => checkApns;
    public static Logger Logger => logger;
    /// <summary>
    /// True makes the form wait for the Try button; false makes it start trying as soon as it is
    /// shown.
    /// </summary>
    public static bool AskUser { get; set; }

    // Methods..

    public ApnChecker()
    {
    }

    public void Initialize()
    {
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~ApnChecker()
    {
      Dispose(false);
    }

    protected void Dispose(bool disposing)
    {
    }

    public object Execute(object param)
    {
      using (var tracer = new Tracer($"* ApnC * CurrentAccount: {ProfilesData.Current.Account}"))
      {
        // Managed-option accounts run only when the stored flag is true. A missing flag is first
        // written as true, so the first run asks. Cancelling in the form writes it as false, after
        // which this branch queues nothing.
        if (ProfilesData.Current.Account == AccountType.ManagedOption ||
          ProfilesData.Current.Account == AccountType.ManagedOptionSmart)
        {
          if (!MisaliaSettings.Profile.Notification.Properties.Exists("AskBeforeStartingApnChecker"))
            MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", true);
          AskUser = MisaliaSettings.Profile.Notification.ReadProperty("AskBeforeStartingApnChecker", true);
          tracer.WriteTraceLine($"* ApnC * AskBeforeStartingApnChecker={AskUser}");
          if (AskUser)
            ThreadPool.QueueUserWorkItem(state => CheckApns(param));
        }
        else
        {
          // Other accounts always run and skip the question, so the form starts trying on its own.
          AskUser = false;
          ThreadPool.QueueUserWorkItem(state => CheckApns(param));
        }
      }

      return null;
    }

    private void CheckApns(object param)
    {
      using (var tracer = new Tracer(param))
      {
        try
        {
          // The logger is fetched per run and cleared in finally together with the APN list and
          // state.
          logger = LoggerProvider.GetKnownLogger(KnownLoggerType.xArUplugin);
          tracer.WriteTraceLine($"*ApnC* {Name}: '{Parameter}");

          // Check if an network are present
          if (!IsDisconnected())
            return;

          // Initialize 
          api = new VMCAPI();
          api.Logging = false;
          // The APN list must exist before the dialog is built, because the form's constructor
          // calls ReadAPNs on it.
          checkApns = new CheckApns(logger, RetrieveUrl(tracer));

          // Process..
          using (var dlg = new frmApnChecker())
            dlg.ShowDialog();

          tracer.WriteTraceLine($"*ApnC* Returned State={tryState}");
          // Only Connected, NoHit and Canceled are acted on. If the dialog closes before a try
          // starts, State stays NoStarted and nothing is shown or restored.
          switch (tryState)
          {
            case TryState.Connected:
              MessageBox.Show(MsgSuccessfulConnection, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Information);
              checkApns.UseApn(tracer, api);
              break;
            case TryState.NoHit:
              MessageBox.Show(NoHit, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Stop);
              checkApns.Restore(tracer, api);
              break;
            case TryState.Canceled:
              MessageBox.Show(NoApn, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Stop);
              checkApns.Restore(tracer, api);
              break;
          }
        }
        catch (Exception ex)
        {
          tracer.WriteErrorLine($"*ApnC*: {ex}");
        }
        finally
        {
          try
          {
            if (api != null)
            {
              tracer.WriteTraceLine("*ApnC* Dispose QUALALIA-API");
              api.Dispose();
            }

            tracer.WriteTraceLine("*ApnC* Prepare: Hide messages..");
            // Runs whatever the outcome: it sets the Show flag of three messages to true, then
            // resets the APN list and state so a later Execute starts at NoStarted.
            LanguageData languages = (LanguageData)EnvironmentData.GetInstance().Languages;
            languages.ReadMessage(MessageID.BGStatusChanged).Show = true;
            languages.ReadMessage(MessageID.BGComplete).Show = true;
            languages.ReadMessage(MessageID.MisaliaIsDisconnected).Show = true;

            logger = null;
            checkApns = null;
            tryState = TryState.NoStarted;
          }
          catch (Exception ex)
          {
            tracer.WriteErrorLine($"*ApnC*: {ex}");
          }
        }
      }
    }

    /// <summary>
    /// Returns true once no interface other than loopback or tunnel is up. While one is up, the
    /// user is asked to drop LAN or Wi-Fi. OK checks again, and Cancel returns false so CheckApns
    /// stops before creating the API.
    /// </summary>
    private static bool IsDisconnected()
    {
      // The .NET Framework's GetIsNetworkAvailable: an interface up, not loopback or tunnel (Mono's is always true).
      while (NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up &&
        n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel))
      {
        DialogResult result = MessageBox.Show(DisableLanWlan, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
        if (result == DialogResult.Cancel)
          return false;
      }

      return true;
    }

    /// <summary>
    /// Prefers the first anchor point's server and falls back to the second. Returns an empty
    /// string when both are empty or reading the settings throws.
    /// </summary>
    private static string RetrieveUrl(Tracer tracer)
    {
      try
      {
        string url = OpcoSettings.Profile.AlwaysBestConnected.National.AnchorPoint1.Server;
        if (!string.IsNullOrEmpty(url))
          return url;

        url = OpcoSettings.Profile.AlwaysBestConnected.National.AnchorPoint2.Server;
        if (!string.IsNullOrEmpty(url))
          return url;
      }
      catch (Exception ex)
      {
        tracer.WriteErrorLine("*ApnC* RetrieveUrl: " + ex.ToString());
      }

      return string.Empty;
    }
  }
}

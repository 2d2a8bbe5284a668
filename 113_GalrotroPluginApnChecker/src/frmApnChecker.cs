/*
 * Modal dialog that tries the candidate APNs one after another until one connects. The constructor
 * reads the list through ApnChecker.Apns and sets the label and the Try button from the returned
 * status. Trying starts from Try, or from the Shown event when ApnChecker.AskUser is false.
 * StartApnChecking prepares the list and starts the first APN. A one-second Windows Forms timer
 * then polls the selected entry, moving on after a failure or stopping after a connect. The
 * outcome goes to ApnChecker.State and the form closes itself, so the caller reads it once
 * ShowDialog returns.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.Plugin.ApnChecker
{
  public partial class frmApnChecker : Form
  {
    private const string AskUser = "Connection could not be opened\r\n\r\nThe current connection settings may not be correct for your SIM.\r\n\r\nTry to connect using different settings?";
    private const string MsgNoApnFound = "Please contact Support at your mobile \r\nnetwork operator.\r\n\r\nSupport information: NoApnFound";
    private const string MsgMisaliaNotStarted = "Please start the Galrotro Mobile Broadband application";
    private const string MsgMisaliaNotReady = "Please make your device is attached, your SIM is inserted,\r\nand a network signal is being shown.\r\n \r\nIf this error persists, please contact Support \r\nat your mobile network operator.";
    private const string MsgAlreadyConnected = "You are already connected.\r\nPlease disable LAN, WLAN.";
    private const string MsgMisaliaInvalidState = "Please make your device is attached, your SIM is inserted,\r\nand a network signal is being shown.\r\nPlease be sure that you are not connected.";
    private const string MsgTry = "Trying different connection settings. Please wait a few moments...";

    /// <summary>
    /// Copied into each APN's WaitTime before it is connected.
    /// </summary>
    private const int TIMEOUT = 15;

    private System.Windows.Forms.Timer myTimer;
    /// <summary>
    /// Position in ApnChecker.Apns.Apns of the APN being tried; reaching Count means all of them
    /// failed.
    /// </summary>
    private int currentApnIndex;
    /// <summary>
    /// Keeps timer ticks from polling until Prepare has returned and the first APN has been
    /// selected.
    /// </summary>
    private bool prepareApncFinished;

    public frmApnChecker()
    {
      InitializeComponent();
      InitSettings();
    }

    // Methods..

    private void InitSettings()
    {
      using (var tracer = new Tracer())
      {
        try
        {
          // Default
          ultraLabel.Text = AskUser;

          // Every status except ApnsAvailable hides Try and leaves only Cancel, so State stays
          // NoStarted for the caller.
          ApnStatus state = ApnChecker.Apns.ReadAPNs(tracer, ApnChecker.Api);
          tracer.WriteTraceLine($"*ApnC* ReadAPNs: {state}");

          // Process..
          switch (state)
          {
            case ApnStatus.NoApnFound:      // Found no APNs at all
              ultraLabel.Text = MsgNoApnFound;
              btnTry.Visible = false;
              break;
            case ApnStatus.MisaliaNotStarted:   // MISALIA is not running
              ultraLabel.Text = MsgMisaliaNotStarted;
              btnTry.Visible = false;
              break;
            case ApnStatus.MisaliaNotReady:     // MISALIA didn't start up correct
              ultraLabel.Text = MsgMisaliaNotReady;
              btnTry.Visible = false;
              break;
            case ApnStatus.AlreadyConnected: // Already connected
              ultraLabel.Text = MsgAlreadyConnected;
              btnTry.Visible = false;
              break;
            case ApnStatus.MisaliaInvalidState: // MISALIA state is invalid
              ultraLabel.Text = MsgMisaliaInvalidState;
              btnTry.Visible = false;
              break;
            case ApnStatus.ApnsAvailable:   // waiting for TRY..
              if (!ApnChecker.AskUser)
              {
                ultraLabel.Text = MsgTry;
                btnTry.Visible = false;
                ultraProgressBar.Visible = true;
              }
              else
                btnTry.Visible = true;

              ultraProgressBar.Minimum = 0;
              // One step for preparation plus one per APN. With 3 APNs the maximum is 4:
              // StartApnChecking moves the bar to 1, and the three StartNext calls move it to 2, 3
              // and 4.
              ultraProgressBar.Maximum = ApnChecker.Apns.Apns.Count + 1;
              break;
            default:
              tracer.WriteErrorLine($"*ApnC* ApnStatus={state}");
              break;
          }
        }
        catch (Exception ex)
        {
          tracer.WriteErrorLine("*ApnC* " + ex);
        }
      }
    }

    private void Form_Shown(object sender, EventArgs e)
    {
      // Refresh paints the form before StartApnChecking runs on this thread.
      if (!ApnChecker.AskUser)
      {
        Refresh();
        using (var tracer = new Tracer($"*ApnC* State={ApnChecker.State}"))
        {
          try
          {
            StartApnChecking();
          }
          catch (Exception ex)
          {
            tracer.WriteErrorLine("*ApnC* " + ex);
          }
        }
      }
    }

    private void btnTry_Click(object sender, EventArgs e)
    {
      using (var tracer = new Tracer($"*ApnC* State={ApnChecker.State}"))
      {
        try
        {
          StartApnChecking();
        }
        catch (Exception ex)
        {
          tracer.WriteErrorLine("*ApnC* " + ex);
        }
      }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      using (var tracer = new Tracer($"*ApnC* State={ApnChecker.State}"))
      {
        try
        {
          // Cancelling a run that asked the user stores false, so Execute stops queueing the check
          // for managed-option accounts.
          if (ApnChecker.AskUser)
          {
            MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", false);
            MisaliaSettings.Profile.UsageData.FirstConnect = false;
            tracer.WriteTraceLine("*ApnC* AskBeforeStartingApnChecker set to false");
          }

          // A cancel before any try leaves NoStarted, so the caller shows no message and restores
          // nothing.
          if (ApnChecker.State != TryState.NoStarted)
            ApnChecker.State = TryState.Canceled;

          // Stopped here so no further tick polls a closing form.
          if (myTimer != null)
          {
            myTimer.Stop();
            myTimer.Dispose();
            myTimer = null;
          }

          Close();
        }
        catch (Exception ex)
        {
          tracer.WriteErrorLine("*ApnC* " + ex);
        }
      }
    }

    private void StartApnChecking()
    {
      using (var tracer = new Tracer())
      {
        try
        {
          ultraLabel.Text = MsgTry;
          btnTry.Visible = false;
          ultraProgressBar.Visible = true;

          // Working makes a later Cancel report Canceled.
          ApnChecker.State = TryState.Working;
          prepareApncFinished = false;
          ultraProgressBar.Value = ultraProgressBar.Value + 1;
          Refresh();

          // Start timer
          myTimer = new System.Windows.Forms.Timer();
          myTimer.Interval = 1000;
          myTimer.Tick += TimerTicked;
          myTimer.Start();

          ApnChecker.Apns.Prepare(tracer, ApnChecker.Api);

          prepareApncFinished = true;
          currentApnIndex = 0;
          StartNext();
        }
        catch (Exception ex)
        {
          tracer.WriteErrorLine("*ApnC* " + ex);
        }
      }
    }

    private void StartNext()
    {
      // All APNs failed: NoHit is stored before StopTimer closes the form.
      if (currentApnIndex >= ApnChecker.Apns.Apns.Count)
      {
        ApnChecker.State = TryState.NoHit;
        StopTimer();
        return;
      }

      ApnChecker.Apns.Selected = ApnChecker.Apns.Apns[currentApnIndex];
      ApnChecker.Logger.Log(System.Diagnostics.TraceLevel.Info, "*ApnC* " + currentApnIndex.ToString().PadRight(3) + "=============================== " + ApnChecker.Apns.Selected.Profile.APN);
      // Connects the selected entry. Its ConnectStatus is then read by TimerTicked rather than
      // awaited here.
      ApnChecker.Apns.Selected.WaitTime = TIMEOUT;
      ApnChecker.Apns.Selected.ConnectToApn();
      ultraProgressBar.Value = ultraProgressBar.Value + 1;
    }

    private void TimerTicked(object sender, EventArgs e)
    {
      try
      {
        if (!prepareApncFinished)
          return;

        // Any state not listed leaves everything as it is and is checked again on the next tick.
        switch (ApnChecker.Apns.Selected.ConnectStatus)
        {
          case L0TwoWayState.Connected:
            Thread.Sleep(800);
            ApnChecker.Logger.Log(System.Diagnostics.TraceLevel.Info, $"*ApnC* TimerTicked OK {ApnChecker.Apns.Selected.Result}{Environment.NewLine}{ApnChecker.Apns.Selected.ResultMessage}");
            // Connected is stored before StopTimer closes the dialog, so CheckApns sees it after
            // ShowDialog returns.
            ApnChecker.State = TryState.Connected;
            Refresh();
            StopTimer();
            break;

          case L0TwoWayState.ConnectError:
          case L0TwoWayState.Disconnected:
          case L0TwoWayState.Disconnecting:
            Thread.Sleep(800);
            ApnChecker.Logger.Log(System.Diagnostics.TraceLevel.Info, $"T*ApnC* TimerTicked ?? {ApnChecker.Apns.Selected.Result}{Environment.NewLine}{ApnChecker.Apns.Selected.ResultMessage}");
            // A failed or dropped connection moves on to the next APN; after the last one,
            // StartNext records NoHit.
            currentApnIndex += 1;
            Refresh();
            StartNext();
            break;
        }
      }
      catch (Exception ex)
      {
        ApnChecker.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, "*ApnC* TimerTicked");
      }
    }

    /// <summary>
    /// Disposes the timer and closes the form, which ends ShowDialog in CheckApns.
    /// </summary>
    private void StopTimer()
    {
      using (var tracer = new Tracer($"*ApnC* TryState={ApnChecker.State}"))
      {
        try
        {
          myTimer.Stop();
          myTimer.Dispose();
          myTimer = null;

          Close();
        }
        catch (Exception ex)
        {
          tracer.WriteErrorLine("*ApnC* " + ex);
        }
      }
    }
  }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using QUALALIA;

namespace Galrotro.Plugin.ApnChecker
{
  /// <summary>
  /// The APN test: reads the operator's APNs, lets frmApnChecker try them one by one through the API and
  /// keeps the one that connects, or puts back the connection settings the user had before.
  /// </summary>
  public class CheckApns
  {
    private readonly Logger logger;
    private readonly string url;
    private List<WWANProfile> previous = new List<WWANProfile>();

    public CheckApns(Logger logger, string url)
    {
      this.logger = logger;
      this.url = url;
      Apns = new List<ApnCheck>();
    }

    /// <summary>
    /// The operator's APNs in the order they are tried.
    /// </summary>
    public List<ApnCheck> Apns { get; private set; }

    /// <summary>
    /// The APN being tried; after a successful check, the one that connected.
    /// </summary>
    public ApnCheck Selected { get; set; }

    /// <summary>
    /// Checks that the program runs, is ready and not connected, and lists the operator's APNs.
    /// </summary>
    public ApnStatus ReadAPNs(Tracer tracer, VMCAPI api)
    {
      States states = api.ReadStates();
      tracer.WriteTraceLine($"*ApnC* States={states}");
      if (!states.QualaliaStarted)
        return ApnStatus.MisaliaNotStarted;
      if (states.State == State.Ready)
        return ApnStatus.AlreadyConnected;
      if (!states.SimAccessible)
        return ApnStatus.MisaliaNotReady;
      if (states.State != State.QualaliaReady && states.State != State.SelectionDone)
        return ApnStatus.MisaliaInvalidState;

      Apns.Clear();
      foreach (WWANProfile profile in OpcoSettings.Profile.ApnList.ApnAccounts)
        Apns.Add(new ApnCheck(logger, api, profile, url));

      return Apns.Count == 0 ? ApnStatus.NoApnFound : ApnStatus.ApnsAvailable;
    }

    /// <summary>
    /// Keeps the user's connection settings for Restore and hides the connection messages while the
    /// APNs are tried (CheckApns shows them again at the end).
    /// </summary>
    public void Prepare(Tracer tracer, VMCAPI api)
    {
      previous = new List<WWANProfile>(api.ReadWWANProfiles());
      tracer.WriteTraceLine($"*ApnC* Prepare: {previous.Count} settings kept");

      ILanguageData languages = EnvironmentData.GetInstance().Languages;
      languages.ReadMessage(MessageID.BGStatusChanged).Show = false;
      languages.ReadMessage(MessageID.BGComplete).Show = false;
      languages.ReadMessage(MessageID.MisaliaIsDisconnected).Show = false;
    }

    /// <summary>
    /// Makes the APN that connected the connection settings.
    /// </summary>
    public void UseApn(Tracer tracer, VMCAPI api)
    {
      tracer.WriteTraceLine($"*ApnC* UseApn {Selected.Profile.APN}");
      api.SetWWANProfile(Selected.Profile);
    }

    /// <summary>
    /// Puts back the connection settings kept by Prepare.
    /// </summary>
    public void Restore(Tracer tracer, VMCAPI api)
    {
      tracer.WriteTraceLine($"*ApnC* Restore {previous.Count} settings");
      if (api.ReadStates().State == State.Ready)
        api.Disconnect();
      api.ICS.AddMobileProfiles(previous, true);
    }
  }

  /// <summary>
  /// One connect attempt with one APN. ConnectToApn starts it on its own thread; ConnectStatus tells how
  /// it went (Running while it lasts, then Connected or ConnectError).
  /// </summary>
  public class ApnCheck
  {
    private readonly Logger logger;
    private readonly VMCAPI api;
    private readonly string url;

    public ApnCheck(Logger logger, VMCAPI api, WWANProfile profile, string url)
    {
      this.logger = logger;
      this.api = api;
      this.url = url;
      Profile = profile;
      ConnectStatus = L0TwoWayState.NotStarted;
      Result = string.Empty;
      ResultMessage = string.Empty;
    }

    public WWANProfile Profile { get; private set; }

    /// <summary>
    /// Seconds to wait for the connection.
    /// </summary>
    public int WaitTime { get; set; }

    public L0TwoWayState ConnectStatus { get; private set; }

    public string Result { get; private set; }

    public string ResultMessage { get; private set; }

    public void ConnectToApn()
    {
      ConnectStatus = L0TwoWayState.Running;
      new Thread(Connect) { Name = "ApnCheck", IsBackground = true }.Start();
    }

    private void Connect()
    {
      try
      {
        api.SetWWANProfile(Profile);
        api.Connect();
        DateTime until = DateTime.Now.AddSeconds(WaitTime);
        State state = api.ReadStates().State;
        while (state != State.Ready && DateTime.Now < until)
        {
          Thread.Sleep(1000);
          state = api.ReadStates().State;
        }
        Result = state.ToString();

        if (state != State.Ready)
        {
          ResultMessage = $"No connection within {WaitTime} s";
          ConnectStatus = L0TwoWayState.ConnectError;
          return;
        }

        // With an anchor server, the APN counts only when the server answers through it.
        if (!string.IsNullOrEmpty(url))
        {
          var request = (HttpWebRequest)WebRequest.Create(url);
          request.Timeout = WaitTime * 1000;
          using (var response = (HttpWebResponse)request.GetResponse())
            ResultMessage = $"{url}: {(int)response.StatusCode} {response.StatusDescription}";
        }

        ConnectStatus = L0TwoWayState.Connected;
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex, "*ApnC* " + Profile.APN);
        ResultMessage = ex.Message;
        ConnectStatus = L0TwoWayState.ConnectError;
      }
      finally
      {
        // A failed attempt leaves no connection behind for the next one.
        if (ConnectStatus == L0TwoWayState.ConnectError)
        {
          try
          {
            if (api.ReadStates().State == State.Ready)
              api.Disconnect();
          }
          catch (Exception ex)
          {
            logger.Log(TraceLevel.Error, ex, "*ApnC* Disconnect " + Profile.APN);
          }
        }
      }
    }
  }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;
using Galrotro.SmsContactManager;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.DeviceAccess;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals
{
  /// <summary>
  /// Process-wide singleton that bridges SMS send, receive and delete requests to the first mobile
  /// broadband device of its MbbManager.
  /// </summary>
  sealed class MbbSmsAdapter : ISmsHandler
  {
    static readonly object singletonLock = new object();

    public static MbbSmsAdapter GetObject()
    {
      lock (singletonLock)
      {
        if (MbbSmsAdapter.singleton == null)
          MbbSmsAdapter.singleton = new MbbSmsAdapter();

        return MbbSmsAdapter.singleton;
      }
    }

    static MbbSmsAdapter singleton = null;

    MbbManager m_mbbManager;
    MbbSmsManager m_mbbSmsManager;

    /// <summary>
    /// Ties an asynchronous send request ID to the message GUID and its outbox mode so that
    /// SmsSendCompleteDone can update the right stored message.
    /// </summary>
    private struct m_mbbSmsSendedInfo
    {
      public Guid m_mbbSmsGuid;
      public ulong m_mbbRequestId;
      public SendSmsMode m_mbbSmsSendMode;
    }
    List<m_mbbSmsSendedInfo> m_mbbSmsSendedInfoList = new List<m_mbbSmsSendedInfo>();

    private MbbSmsAdapter()
    {
      m_mbbManager = new MbbManager();
      m_mbbSmsManager = m_mbbManager.SmsManager;
      m_mbbSmsManager.OnSmsReadCompleteDone += new MbbSmsManager.DeviceEventHandler(SmsReadCompleteDone);
      m_mbbSmsManager.OnSmsSendCompleteDone += new MbbSmsManager.DeviceEventHandler(SmsSendCompleteDone);
    }

    public event EventHandler<ReportSmsArrivedEventArgs> OnReportSmsArrived;

    /// <summary>
    /// Returns without sending when no device is available, including when the device list is
    /// empty. The outbox state is set before sending, and the result arrives
    /// later through SmsSendCompleteDone.
    /// </summary>
    public void SendSms(Guid id, string to, string message, DateTime time, SendSmsMode outbox)
    {
      using (Tracer tracer = new Tracer())
      {
        IMbbDevice device = m_mbbManager.Devices.FirstOrDefault();

        if (device == null)
        {
          tracer.WriteTraceLine("Couldn't get a device from MbbManager!");
          return;
        }
        switch (outbox)
        {
          case SendSmsMode.LeaveInOutbox:
            SmsContactServer.SetSendingState(id);

            break;
          case SendSmsMode.SaveInOutbox:
            //save SMS into Outbox
            Sms sms = new Sms(id, to, message, DateTime.Now);
            sms.Folder = SmsFolder.Outbox.ToString();
            sms.State = SmsState.Sending;
            SmsContactServer.InsertSms(sms);
            break;
          case SendSmsMode.BypassOutbox:
            //nothing to do
            break;
        }
        // Reloaded on each send so that an SMSC change applies to the next message.
        SmsSettings.Read();
                
        {
          string smsc = SmsSettings.SMSC;

          MbbSmsOut smsOut = new MbbSmsOut(smsc, to, message);
          {
            // The request ID is recorded only after SendSmsMsg returns, so an exception from it
            // leaves no pending entry.
            ulong reqId = device.SendSmsMsg(smsOut);
            m_mbbSmsSendedInfo sendMbbSMSInfo;
            sendMbbSMSInfo.m_mbbSmsGuid = id;
            sendMbbSMSInfo.m_mbbSmsSendMode = outbox;
            sendMbbSMSInfo.m_mbbRequestId = reqId;
            m_mbbSmsSendedInfoList.Add(sendMbbSMSInfo);
          }
          

        }
      }
    }

    public SmsInfo EvaluateSms(String message)
    {
      SmsInfo SMSInfo = new SmsInfo();

      // tecnical value
      SMSInfo.Estimated = false;
      return SMSInfo;
    }

    public SmsData ReadSmsData()
    {

      SmsData data = new SmsData();

      // Fixed capability values; they are not queried from the device.
      data.SendSmsAllowed = true;

      data.SendSmsSupportsUnicode = true;

      // define weather ReadSMSData() runs correctly or if data is currently not available
      // "ready" --> state OK, data readout done, "busy" --> state OK, data readout not done, "error" --> Error state
      data.IsReady = InfoMode.Ready;

      // handles the information weather this device model supports SMS exchange
      data.SupportsSms = true;

      // contains the info of free SMS peaces of sending SMS messages (sending better than receiving)
      data.FreeSmsCapacity = 20;

      return data;
    }

    public void RemoveSmsMessages(RemoveSmsOption removeOption)
    {
      IMbbDevice device = m_mbbManager.Devices.FirstOrDefault();

      if (device == null)
        return;

      switch (removeOption)
      {
        case RemoveSmsOption.RemoveInboxButKeepMms:
          // The RemoveInbox and RemoveAll options map to the same filter.
          m_mbbSmsManager.DeleteSmsMsgs(device, MbbSMSMessageFilter.OLD, 0); break;
        case RemoveSmsOption.RemoveInbox:
          m_mbbSmsManager.DeleteSmsMsgs(device, MbbSMSMessageFilter.ALL, 0); break;
        case RemoveSmsOption.RemoveAll:
          m_mbbSmsManager.DeleteSmsMsgs(device, MbbSMSMessageFilter.ALL, 0); break;
      }
    }


    #region Event-Handler

    /// <summary>
    /// Imports the device inbox. Special messages are deleted from the SIM and not stored, and
    /// duplicates are skipped. The SIM copy is removed unless settings say to keep it.
    /// </summary>
    private void SmsReadCompleteDone(object sender, IMbbDevice device)
    {
      using (Tracer tracer = new Tracer())
      {
        tracer.WriteTraceLine("Getting new SMS from MbbSmsManager...");

        ReadOnlyCollection<IMbbSmsIn> mbbReadOnlyCollection;

        // get the SMS settings to identify leaving the messages
        bool leaveOnSim = SmsSettings.Read().SmsInbox.LeaveCopyOnSIM;

        // take the SMS from inbox and left other SMSes on SIM
        mbbReadOnlyCollection = device.GetSmsMsgs(MbbSMSMessageFilter.INBOX);

        foreach (IMbbSmsIn mbbSms in mbbReadOnlyCollection)
        {
          // mbb-SMS can be NULL
          if (mbbSms == null)
            continue;

          // collects the sms information to called methodes
          Guid Id = mbbSms.Guid;
          string From = mbbSms.SenderNumber;
          string Message = mbbSms.MessageText;
          DateTime Date = mbbSms.TPServiceCentreTimeStamp;

          // some additional information for NOK message handling. perhaps some specific adaption has to be done in NOK code
          string From2 = string.Empty;
          string Date2 = string.Empty;

          // check for special SMS
          bool SpecialSMS = false;
          MessageClass savedmsgClass = new Galrotro.Data.MessageClass();
          Exception savedExp = null;
          try
          {
            // Only QualaliaException is caught here; any other exception from this check ends the whole
            // read handler.
            SpecialSMS =
                    OpcoSettings.Profile.RemoveSpecialIncomingSMS(
                            From, Message, Date,
                            MisaliaSettings.Profile,
                            savedmsgClass,
                            out Date2, out savedExp);
            if (savedExp != null)
            {
              tracer.WriteTraceLine("Check for Special-SMS throwed exception " + savedExp);
            }

          }
          catch (QualaliaException qualaliaEx)
          {
            tracer.WriteTraceLine("Check for Special-SMS throwed QualaliaException " + qualaliaEx.ToString());
          }

          if (SpecialSMS)
          {
            // delete the special SMS
            if (device != null)
            {
              m_mbbSmsManager.DeleteSingleSms(device, mbbSms);
            }
            continue;
          }

          bool MessageExists = false;
          ReadOnlyCollection<SMS> messages;
          messages = Galrotro.SmsContactManager.SmsContactServer.ReadInbox(DateTime.MinValue, SmsReadStatus.Both);
          // A message counts as a duplicate only when text, sender and service-centre timestamp
          // match a stored inbox message, so the same text sent again later is stored anew.
          foreach (SMS oldMessage in messages)
          {
            if (oldMessage.Message.Equals(mbbSms.MessageText)
                && oldMessage.FromTo.Equals(mbbSms.SenderNumber)
                && oldMessage.Time.Equals(mbbSms.TPServiceCentreTimeStamp))
            {
              MessageExists = true;
              break;
            }
          }

          if (!MessageExists)
          {
            // not delated, save it in the inbox
            SmsContactServer.NewSms(Id, From, Message, Date, From2, Date2);

            // send event to oSMS/NOK --> new SMS arrived
            ReportNewSmsArrived();
          }

          // if selected the delete the message on SIM
          if (leaveOnSim == false)
          {
            // delete the SMS on SIM
            if (device != null)
            {
              m_mbbSmsManager.DeleteSingleSms(device, mbbSms);
            }
          }
        } // end foreach
      }
    }


    /// <summary>
    /// Results are matched to pending sends by request ID. Completed entries are gathered first and
    /// removed after the loop, also when a failed send throws, because removing during enumeration
    /// would throw.
    /// </summary>
    private void SmsSendCompleteDone(object sender, IMbbDevice device)
    {
      int type_MbbSendSmsResult = 0;
      SendSmsMode outbox;
      Guid id;

      List<m_mbbSmsSendedInfo> m_mbbSmsSendedInfoTmpList = new List<m_mbbSmsSendedInfo>();

      Dictionary<ulong, int> m_mbbSmsSendResultList = m_mbbSmsManager.GetSmsSendResult();

      try
      {
        foreach (m_mbbSmsSendedInfo v_sendInfo in m_mbbSmsSendedInfoList)
        {
          ulong v_reqId = v_sendInfo.m_mbbRequestId;
          outbox = v_sendInfo.m_mbbSmsSendMode;
          id = v_sendInfo.m_mbbSmsGuid;
          if (m_mbbSmsSendResultList.ContainsKey(v_reqId))
          {
            type_MbbSendSmsResult = m_mbbSmsSendResultList[v_reqId];
            m_mbbSmsSendedInfoTmpList.Add(v_sendInfo);

            switch (outbox)
            {
              case SendSmsMode.LeaveInOutbox:
                if (type_MbbSendSmsResult == (int)MbnError.MBN_ERROR_NONE)
                {
                  SmsContactServer.SentOk(id);
                }
                else
                {
                  SmsContactServer.SentError(id, "Couldn't send SMS. MBN error = " + (MbnError)type_MbbSendSmsResult);
                }
                break;
              case SendSmsMode.SaveInOutbox:
                if (type_MbbSendSmsResult == (int)MbnError.MBN_ERROR_NONE)
                {
                  SmsContactServer.SentOk(id);
                }
                else
                {
                  SmsContactServer.SentError(id, "Couldn't send SMS. MBN error = " + (MbnError)type_MbbSendSmsResult);
                  // Throwing here leaves the later pending entries for the next completion; the
                  // entries handled so far, this one too, are removed in the finally block.
                  throw new QUALALIASendSMSException("SaveInOutbox", null, "SendSms", "Couldn't send SMS. MBN error = " + type_MbbSendSmsResult);
                }
                break;
              case SendSmsMode.BypassOutbox:
                if (type_MbbSendSmsResult != (int)MbnError.MBN_ERROR_NONE)
                {
                  throw new QUALALIASendSMSException("BypassOutbox", null, "SendSms", "Couldn't send SMS. MBN error = " + (MbnError)type_MbbSendSmsResult);
                }
                break;
            }
          }
        }
      }
      finally
      {
        foreach (m_mbbSmsSendedInfo v_sendInfo in m_mbbSmsSendedInfoTmpList)
        {
          m_mbbSmsSendedInfoList.Remove(v_sendInfo);
        }
      }
    }

    /// <summary>
    /// The event is raised synchronously on the handler's thread. It is suppressed when there is no
    /// current SIM or WAN, because their IMSI and Id are required.
    /// </summary>
    private void ReportNewSmsArrived()
    {
      // there is no reportSmsArrived event if there is no active sim or active wan connection
      if (MisaliaSettings.Profile.Sims.Current == null ||
          MisaliaSettings.Profile.Wans.Current == null)
        return;

      EventHandler<ReportSmsArrivedEventArgs> handler = this.OnReportSmsArrived;
      if (handler == null)
        return;

      handler(
        this,
        new ReportSmsArrivedEventArgs(
            DateTime.Now,
            "R",
            MisaliaSettings.Profile.Sims.Current.IMSI,
            MisaliaSettings.Profile.Wans.Current.Id));
    }

    #endregion
  }
}

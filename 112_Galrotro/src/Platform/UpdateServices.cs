/*
 * Defines configurable update exchanges and runs them. Each Update pairs an outgoing SMS or USSD
 * request with an incoming matcher and carries runtime-only state: Busy, send and receive times,
 * and the last received text. UpdatesDef.Send, given a hotspot, checks each update's frequency and
 * roaming condition, marks it busy and queues the outgoing message on the thread pool. There
 * CallSms or CallUssd wait briefly for the link before sending. When a reply arrives, IncomingSms
 * or IncomingUssd matches it, stores the text, and GetDynamicUpdates applies tagged sections from
 * it and clears Busy once something was applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
  /// <summary>
  /// Defaults are SMS type, no roaming, daily frequency and Timeout 30. All five request and
  /// response definitions are created non-null, because ToString and UpdatesDef.Send dereference
  /// them without checks.
  /// </summary>
  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  [Serializable]
  public class Update
  {
    private InSMSDef inSms;
    private OutSMSDef outSms;
    private InUssdDef inUssd;
    private OutUssdDef outUssd;
    private WsCallDef wsCall;

    public Update()
    {
      Roaming = UpdateRoaming.No;
      Type = UpdateType.SMS;
      Frequency = UpdateFrequency.Daily;
      Timeout = 30;
      OutSms = new OutSMSDef();
      InSms = new InSMSDef();
      OutUssd = new OutUssdDef();
      InUssd = new InUssdDef();
      WsCall = new WsCallDef();
      // MinValue means the event has not happened yet; PrintBusy prints it as '-'.
      TimeSent = DateTime.MinValue;
      TimeReceived = DateTime.MinValue;
    }

    [XmlAttribute( "Type" )]
    public UpdateType Type { get; set; }

    [XmlAttribute( "Roaming" )]
    public UpdateRoaming Roaming { get; set; }

    [XmlAttribute( "Frequency" )]
    public UpdateFrequency Frequency { get; set; }

    [XmlAttribute( "Timeout" )]
    public int Timeout { get; set; }

    [XmlElement( "OutSMS", typeof( OutSMSDef ) )]
    public OutSMSDef OutSms
    {
      get
      {
        return outSms;
      }
      set
      {
        outSms = value;
      }
    }

    [XmlElement( "InSMS", typeof( InSMSDef ) )]
    public InSMSDef InSms
    {
      get
      {
        return inSms;
      }
      set
      {
        inSms = value;
      }
    }

    [XmlElement( "OutUssd", typeof( OutUssdDef ) )]
    public OutUssdDef OutUssd
    {
      get
      {
        return outUssd;
      }
      set
      {
        outUssd = value;
      }
    }

    [XmlElement( "InUssd", typeof( InUssdDef ) )]
    public InUssdDef InUssd
    {
      get
      {
        return inUssd;
      }
      set
      {
        inUssd = value;
      }
    }

    [XmlElement( "WsCall", typeof( WsCallDef ) )]
    public WsCallDef WsCall
    {
      get
      {
        return wsCall;
      }
      set
      {
        wsCall = value;
      }
    }

    /// <summary>
    /// These four internal properties are runtime state only. XmlIgnore keeps them out of saved
    /// configuration, and Browsable(false) hides them from property grids.
    /// </summary>
    [XmlIgnore]
    [Browsable( false )]
    internal DateTime TimeSent { get; set; }

    [XmlIgnore]
    [Browsable( false )]
    internal DateTime TimeReceived { get; set; }

    [XmlIgnore]
    [Browsable( false )]
    internal bool Busy { get; set; }

    [XmlIgnore]
    [Browsable( false )]
    internal string ReceivedMessage { get; set; }

    /// <summary>
    /// Timestamps use day/month/year order with milliseconds, and an unset timestamp prints as '-'.
    /// </summary>
    public string PrintBusy()
    {
      string result = "Busy=" + FormatHandler.TF( Busy );
      if( TimeSent == DateTime.MinValue )
      {
        result += " Sent:-";
      }
      else
      {
        result += " Sent:" + TimeSent.ToString( "dd/MM/yyyy HH:mm:ss.fff" );
      }
      if( TimeReceived == DateTime.MinValue )
      {
        result += " Rcvd:-";
      }
      else
      {
        result += " Rcvd=" + TimeReceived.ToString( "dd/MM/yyyy HH:mm:ss.fff" );
      }
      return result;
    }

    public override string ToString()
    {
      StringBuilder message = new StringBuilder( 400 );
      message.Append( "Update: Type=" ).Append( Type.ToString() );
      message.Append( ";Roaming=" ).Append( Roaming.ToString() );
      message.Append( ";Frequency=" ).Append( Frequency.ToString() );
      message.Append( ";Timeout=" ).AppendLine( Timeout.ToString() );
      // Only the definitions matching Type are printed. Any type other than SMS or USSD is printed
      // as its web-service call definition.
      if( Type == UpdateType.SMS )
      {
        message.AppendLine( OutSms.ToString() );
        message.Append( InSms.ToString() );
      }
      else if( Type == UpdateType.USSD )
      {
        message.AppendLine( OutUssd.ToString() );
        message.Append( InUssd.ToString() );
      }
      else
      {
        message.Append( WsCall.ToString() );
      }
      return message.ToString();
    }
  }

  /// <summary>
  /// Container of updates, read as repeated Update elements. It is also the entry point for sending
  /// update requests and dispatching their replies.
  /// </summary>
  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  [Serializable]
  [SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", MessageId = "Galrotro.Platform.Update.#inSms" )]
  [SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", MessageId = "Galrotro.Platform.Update.#outSms" )]
  [SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", MessageId = "Galrotro.Platform.Update.#outUssd" )]
  [SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", MessageId = "Galrotro.Platform.Update.#inUssd" )]
  [SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", MessageId = "Galrotro.Platform.Update.#wsCall" )]
  public class UpdatesDef
  {
    public UpdatesDef()
    {
      Updates = new List<Update>();
    }

    [XmlElement( "Update", typeof( Update ) )]
    public List<Update> Updates { get; set; }

    public override string ToString()
    {
      StringBuilder message = new StringBuilder( 400 );
      foreach( Update update in Updates )
      {
        message.AppendLine( update.ToString() );
      }
      return message.ToString();
    }

    /// <summary>
    /// Updates are handled in list order. Busy and TimeSent are set as soon as IsEnabled passes,
    /// whatever the state or trigger of the outgoing definition. Types other than SMS and USSD
    /// match no case and send nothing.
    /// </summary>
    public void Send( L0Hotspot sendWhen, object callingParam, MobileConnectProfile mcp, IConnectionServices iCS )
    {
      try
      {
        foreach( Update update in Updates )
        {
          Utilities.Logger.Log( System.Diagnostics.TraceLevel.Verbose, "UpdatesDef-Send {0} Frequency={1} Roaming={2}", sendWhen, update.Frequency, update.Roaming );
          if( IsEnabled( update, mcp ) )
          {
            update.Busy = true;
            update.TimeSent = DateTime.Now;

            switch( update.Type )
            {
              case UpdateType.SMS:
                if( update.OutSms.Enabled && update.OutSms.SendWhen == sendWhen )
                {
                  // This follows the same order as the SMS rule set: profile variables first, then
                  // %PARAM%. A null callingParam leaves the placeholder in place.
                  string msg = Utilities.ReplaceSpecialVars( update.OutSms.Msg, mcp );
                  if( callingParam != null )
                  {
                    msg = msg.Replace( "%PARAM%", callingParam.ToString() );
                  }
                  Utilities.Logger.Log( System.Diagnostics.TraceLevel.Info, "UpdatesDef-Send to {0} '{1}'", update.OutSms.Number, msg );
                  // update.OutSms is read when the queued work runs, not when it is queued.
                  ThreadPool.QueueUserWorkItem( param => CallSms( update.OutSms, msg, iCS ) );
                }
                break;
              case UpdateType.USSD:
                if( update.OutUssd.Enabled && update.OutUssd.SendWhen == sendWhen )
                {
                  // Here the number is prefixed before %PARAM% is replaced, so a placeholder
                  // inside Number is substituted too, unlike in SpecialUssdDef.Send.
                  string msg = update.OutUssd.Number + Utilities.ReplaceSpecialVars( update.OutUssd.Msg, mcp ); // add short number in front because the messages goes direct to a service at the switch.
                  if( callingParam != null )
                  {
                    msg = msg.Replace( "%PARAM%", callingParam.ToString() );
                  }
                  Utilities.Logger.Log( System.Diagnostics.TraceLevel.Info, "UpdatesDef-Send to {0}", update.OutUssd.Number );
                  ThreadPool.QueueUserWorkItem( param => CallUssd( update.OutUssd, msg, iCS ) );
                }
                break;
            }
          }
        }
      }
      catch( Exception ex )
      {
        // Any exception stops processing of the remaining updates. Errors inside queued sends are
        // handled by CallSms and CallUssd instead.
        Utilities.Logger.Log( System.Diagnostics.TraceLevel.Error, ex, "Send" );
      }
    }

    /// <summary>
    /// Skips null updates, updates with frequency Never, and missing or disabled matchers. On the
    /// first match it stores the raw message and applies its content synchronously through
    /// GetDynamicUpdates before returning. Busy is not consulted here.
    /// </summary>
    public InUssdDef IncomingUssd(string message, MobileConnectProfile mcp)
    {
      InUssdDef found = null;
      foreach (Update update in Updates)
      {
        if (update != null && update.Frequency != UpdateFrequency.Never && update.InUssd != null && update.InUssd.Enabled)
        {
          found = update.InUssd.IsSpecial(message, mcp);
          if (found != null)
          {
            update.ReceivedMessage = message;
            GetDynamicUpdates(update, mcp);
            break;
          }
        }
      }
      return found;
    }

    /// <summary>
    /// Applies the same selection as IncomingUssd to SMS. GetDynamicUpdates runs only for the first
    /// update whose matcher returns non-null.
    /// </summary>
    public InSMSDef IncomingSms(string phone, string message, DateTime timeSent, MobileConnectProfile mcp, L0MessageClass isClass)
    {
      InSMSDef found = null;
      foreach (Update update in Updates)
      {
        if (update != null && update.Frequency != UpdateFrequency.Never && update.InSms != null && update.InSms.Enabled)
        {
          found = update.InSms.IsSpecial(phone, message, timeSent, mcp, isClass);
          if (found != null)
          {
            update.ReceivedMessage = message;
            GetDynamicUpdates(update, mcp);
            break;
          }
        }
      }
      return found;
    }

    /// <summary>
    /// Scans ReceivedMessage for tagged sections according to the update's type. SMS replies are
    /// checked for APNs, MarketSegment and OpcoButtons sections; USSD replies for a short APN form
    /// and MarketSegment. Every check runs even after one succeeds, so one message can apply
    /// several changes. Only when at least one section is recognised is TimeReceived set and Busy
    /// cleared. Exceptions, for example from malformed embedded XML, are traced and swallowed.
    /// </summary>
    private static void GetDynamicUpdates( Update update, MobileConnectProfile mcp )
    {
      bool found = false;
      Tracer tracer = new Tracer( update.ReceivedMessage );
      try
      {
        // Guards the IndexOf calls below, which need a non-null string. The method returns here
        // without touching Busy or TimeReceived.
        if( string.IsNullOrEmpty( update.ReceivedMessage ) )
        {
          tracer.WriteErrorLine( "Message is empty!" );
          return;
        }
        switch( update.Type )
        {
          case Galrotro.Platform.UpdateType.SMS:
            if( IsAPN( tracer, update, mcp ) )
            {
              found = true;
            }
            if( IsChangeMarketSegment( tracer, update, mcp ) )
            {
              found = true;
            }
            if( IsOpCoProgram( tracer, update, mcp ) )
            {
              found = true;
            }
            break;
          case Galrotro.Platform.UpdateType.USSD:
            if( IsShortAPN( tracer, update, mcp ) )
            {
              found = true;
            }
            if( IsChangeMarketSegment( tracer, update, mcp ) )
            {
              found = true;
            }
            break;
        }
        if( found )
        {
          update.TimeReceived = DateTime.Now;
          update.Busy = false;
          tracer.WriteTraceLine( update.PrintBusy() );
        }
      }
      catch( Exception ex )
      {
        tracer.WriteErrorLine( ex );
      }
      finally
      {
        tracer.Dispose();
      }
    }

    /// <summary>
    /// Returns true whenever the opening tag is present, even when the closing tag is missing or
    /// comes first, in which case only a syntax error is traced. Example: for
    /// "x&lt;APNs&gt;abc&lt;/APNs&gt;", startPos is 1 and endPos is 10. startPos then moves to 7,
    /// and Substring(7, 3) yields "abc".
    /// </summary>
    private static bool IsAPN( Tracer tracer, Update update, MobileConnectProfile mcp )
    {
      string text = update.ReceivedMessage;
      int startPos = text.IndexOf( "<APNs>", StringComparison.Ordinal );
      if( startPos >= 0 )
      {
        int endPos = text.IndexOf( "</APNs>", StringComparison.Ordinal );
        if( endPos > startPos )
        {
          startPos += "<APNs>".Length;
          string found = text.Substring( startPos, endPos - startPos );
          tracer.WriteTraceLine( "APNs='{0}'", found );
          OPCO.Apns apns = new OPCO.Apns();
          // The new instance only supplies the type for XmlString2Object, whose result replaces
          // it. The inner text must deserialise as OPCO.Apns.
          apns = (OPCO.Apns)Tools.XmlString2Object( apns.GetType(), found );
          Utilities.RemotingInterface.AddMobileProfiles( apns.ApnAccounts, false );
        }
        else
        {
          tracer.WriteErrorLine( "APNs: Syntaxerror!" );
        }
        return true;
      }
      return false;
    }

    private static bool IsShortAPN( Tracer tracer, Update update, MobileConnectProfile mcp )
    {
      string text = update.ReceivedMessage;
      tracer.WriteErrorLine( "IsShortAPN: Not yet implemented! " + text );
      return false;
    }

    /// <summary>
    /// Uses the same tag extraction and true-on-opening-tag rule as IsAPN. The text between the
    /// MarketSegment tags is passed on as the segment's display name.
    /// </summary>
    private static bool IsChangeMarketSegment( Tracer tracer, Update update, MobileConnectProfile mcp )
    {
      string text = update.ReceivedMessage;
      int startPos = text.IndexOf( "<MarketSegment>", StringComparison.Ordinal );
      if( startPos >= 0 )
      {
        int endPos = text.IndexOf( "</MarketSegment>", StringComparison.Ordinal );
        if( endPos > startPos )
        {
          startPos += "<MarketSegment>".Length;
          string found = text.Substring( startPos, endPos - startPos );
          tracer.WriteTraceLine( "MarketSegment Displayname='{0}'", found );
          Utilities.RemotingInterface.ChangeMarketSegment( found, false );
        }
        else
        {
          tracer.WriteErrorLine( "MarketSegment: Syntaxerror!" );
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Parses the OpcoButtons section as one QualaliaProgram and appends it to the profile's
    /// UserButtons. Each matching reply appends another entry.
    /// </summary>
    private static bool IsOpCoProgram( Tracer tracer, Update update, MobileConnectProfile mcp )
    {
      string text = update.ReceivedMessage;
      int startPos = text.IndexOf( "<OpcoButtons>", StringComparison.Ordinal );
      if( startPos >= 0 )
      {
        int endPos = text.IndexOf( "</OpcoButtons>", StringComparison.Ordinal );
        if( endPos > startPos )
        {
          startPos += "<OpcoButtons>".Length;
          string found = text.Substring( startPos, endPos - startPos );
          tracer.WriteTraceLine( "OpCo Programs='{0}'", found );
          QualaliaProgram op = new QualaliaProgram();
          op = (QualaliaProgram)Tools.XmlString2Object( op.GetType(), found );
          mcp.UserButtons.Add( op );
        }
        else
        {
          tracer.WriteErrorLine( "OpcoButtons: Syntaxerror!" );
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Frequency decides first. Never always disables. Daily disables until at least a full day has
    /// passed since mcp.UpdateMobileConnect.DynamicUpdate: for example, 23.5 hours gives TotalDays
    /// of about 0.98, so the result is false. Other frequencies pass. The roaming state must then
    /// fit Roaming: No requires not roaming, Yes requires roaming, and Always ignores it.
    /// </summary>
    private static bool IsEnabled( Update update, MobileConnectProfile mcp )
    {
      bool retVal = true;
      switch( update.Frequency )
      {
        case UpdateFrequency.Never:
          return false;
        case UpdateFrequency.Daily:
          TimeSpan diff = DateTime.Now - mcp.UpdateMobileConnect.DynamicUpdate;
          if( diff.TotalDays < 1.0 )
          {
            return false;
          }
          break;
      }
      // The registry value is read on every call, so a change in roaming state takes effect at the
      // next Send.
      string roaming = RegistryData.ReadLastRecentlyUsed( "Roaming" );
      bool isRoaming = Tools.IsTrue( roaming );
      switch( update.Roaming )
      {
        case UpdateRoaming.No:
          if( isRoaming )
          {
            retVal = false;
          }
          break;
        case UpdateRoaming.Yes:
          if( !isRoaming )
          {
            retVal = false;
          }
          break;
        case UpdateRoaming.Always:
          retVal = true;
          break;
      }
      return retVal;
    }

    /// <summary>
    /// Polls ReadSmsData up to 12 times, sleeping one second after each refusal, so the send waits
    /// at most about 12 seconds. If sending is still not allowed, the message is dropped with a
    /// traced error that includes the last SmsData.
    /// </summary>
    private static void CallSms( OutSMSDef sms, string msg, IConnectionServices iCS )
    {
      Tracer tracer = new Tracer( msg );
      try
      {
        SmsData smsData = iCS.ReadSmsData();
        for( int i = 0; i < 12; i++ )
        {
          smsData = iCS.ReadSmsData();
          if( smsData.SendSmsAllowed )
          {
            break;
          }
          System.Threading.Thread.Sleep( 1000 );
        }
        if( smsData.SendSmsAllowed )
        {
          // OutBox definitions are sent in Confirmed mode, all others Immediately.
          SendSmsMode mode = SendSmsMode.Immediately;
          if( sms.OutBox )
          {
            mode = SendSmsMode.Confirmed;
          }
          tracer.WriteTraceLine( "Send to {0}", sms.Number );
          iCS.SendSms( Guid.NewGuid(), sms.Number, msg, DateTime.Now, mode );
        }
        else
        {
          tracer.WriteErrorLine( "Could not send! SmsData={0}", smsData );
        }
      }
      catch( Exception ex )
      {
        tracer.WriteErrorLine( ex );
      }
      finally
      {
        tracer.Dispose();
      }
    }

    /// <summary>
    /// Sleeps 500 ms before each of up to 12 re-reads of NetworkAvailable, about 6 seconds in
    /// total. The command is sent only if the last read reports the network, using SpecialUSSDSent
    /// and a timeout of 5; otherwise an error is traced.
    /// </summary>
    private static void CallUssd( OutUssdDef ussd, string msg, IConnectionServices iCS )
    {
      Tracer tracer = new Tracer();
      try
      {
        bool service = iCS.ReadStates().NetworkAvailable;
        for( int i = 0; i < 12; i++ )
        {
          System.Threading.Thread.Sleep( 500 );
          service = iCS.ReadStates().NetworkAvailable;
          if( service )
          {
            break;
          }
        }
        if( service )
        {
          int timeout = 5;
          iCS.SendUssdCommand( USSD.SpecialUSSDSent, msg, timeout );
        }
        else
        {
          tracer.WriteErrorLine( "Could not USSD!" );
        }
      }
      catch( Exception ex )
      {
        tracer.WriteErrorLine( ex );
      }
      finally
      {
        tracer.Dispose();
      }
    }

  }
}

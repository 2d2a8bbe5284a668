/*
 * Holds two configurable lists of SMS rules: incoming matchers and outgoing templates, read and
 * written as repeated Incoming and Outgoing XML elements. IncomingSms offers an arriving message
 * to each enabled incoming rule in order and returns the first rule's match. Send selects the
 * enabled outgoing rules whose trigger equals the given hotspot and fills in profile variables and
 * the optional parameter. It then hands each message to the thread pool, so the caller does not
 * wait for the send itself.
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
  [TypeConverter(typeof(ExpandableObjectConverter))]
  [Serializable]
  [SuppressMessage( "Microsoft.Usage", "CA2235:MarkAllNonSerializableFields", MessageId = "Galrotro.Platform.UltraCardDef.#Option" )]
  public class SpecialSMSDef
  {
    private List<InSMSDef> incoming;
    private List<OutSMSDef> outgoing;

    public SpecialSMSDef()
    {
      incoming = new List<InSMSDef>();
      outgoing = new List<OutSMSDef>();
    }

    [XmlElement("Incoming", typeof(InSMSDef))]
    public List<InSMSDef> Incoming
    {
      get
      {
        return incoming;
      }
      set
      {
        incoming = value;
      }
    }

    [XmlElement("Outgoing", typeof(OutSMSDef))]
    public List<OutSMSDef> Outgoing
    {
      get
      {
        return outgoing;
      }
      set
      {
        outgoing = value;
      }
    }

    public override string ToString()
    {
      StringBuilder message = new StringBuilder( 400 );
      if( incoming != null )
      {
        foreach( InSMSDef sms in incoming )
        {
          message.AppendLine( sms.ToString() );
        }
      }

      if( outgoing != null )
      {
        foreach( OutSMSDef sms in outgoing )
        {
          message.AppendLine( sms.ToString() );
        }
      }
      return message.ToString();
    }

    /// <summary>
    /// Null entries and disabled rules are skipped, and the first non-null result of IsSpecial is
    /// returned; with no match the result is null. Unlike ToString, the loop has no null guard, so
    /// incoming must not be null here.
    /// </summary>
    public InSMSDef IncomingSms(string phone, string message, DateTime timeSent, MobileConnectProfile mcp, L0MessageClass isClass)
    {
      InSMSDef found = null;
      foreach (InSMSDef sms in incoming)
      {
        if (sms != null && sms.Enabled)
        {
          found = sms.IsSpecial(phone, message, timeSent, mcp, isClass);
          if (found != null)
          {
            break;
          }
        }
      }
      return found;
    }

    public void Send( L0Hotspot sendWhen, object callingParam, MobileConnectProfile mcp, IConnectionServices iCS )
    {
      try
      {
        foreach( OutSMSDef outs in outgoing )
        {
          if( outs.Enabled && outs.SendWhen == sendWhen )
          {
            // Profile variables are substituted first, then every %PARAM% is replaced with
            // callingParam's text. With a null callingParam the placeholder stays in the message.
            string msg = Utilities.ReplaceSpecialVars( outs.Msg, mcp );
            if( callingParam != null )
            {
              msg = msg.Replace( "%PARAM%", callingParam.ToString() );
            }

            Utilities.Logger.Log( System.Diagnostics.TraceLevel.Info, "Send: " + outs.Number + ":" + msg );
            // msg is a fresh local in each iteration, so every queued send gets its own text. The
            // send runs later on a pool thread, so its exceptions reach SendSMS's own handler, not
            // the catch below.
            ThreadPool.QueueUserWorkItem( param => SendSMS( outs, msg, iCS ) );
          }
        }
      }
      catch( Exception ex )
      {
        // An exception while preparing one rule ends the loop, so rules after it are not queued.
        Utilities.Logger.Log( System.Diagnostics.TraceLevel.Error, ex, "Send" );
      }
    }

    /// <summary>
    /// Runs on a pool thread with a per-call Tracer that records any exception and is disposed in
    /// finally. OutBox rules are sent in Confirmed mode, others Immediately, each under a new Guid.
    /// </summary>
    private static void SendSMS( OutSMSDef sms, string msg, IConnectionServices iCS )
    {
      Tracer tracer = new Tracer();
      try
      {
        SendSmsMode mode = SendSmsMode.Immediately;
        if( sms.OutBox )
        {
          mode = SendSmsMode.Confirmed;
        }
        iCS.SendSms( Guid.NewGuid(), sms.Number, msg, DateTime.Now, mode );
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

/*
 * Keeps the USSD counterpart of the SMS rule set: XML-bound lists of incoming matchers and
 * outgoing commands. IncomingUssd returns the first enabled incoming rule that recognises a
 * message. Send builds the text for every enabled outgoing rule bound to the given hotspot and
 * queues it on the thread pool. There the private static Send overload issues it as a USSD command
 * and traces any failure.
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
  public class SpecialUssdDef
  {
    private List<InUssdDef> incoming;
    private List<OutUssdDef> outgoing;

    public SpecialUssdDef()
    {
      incoming = new List<InUssdDef>();
      outgoing = new List<OutUssdDef>();
    }

    [XmlElement("Incoming", typeof(InUssdDef))]
    public List<InUssdDef> Incoming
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

    [XmlElement("Outgoing", typeof(OutUssdDef))]
    public List<OutUssdDef> Outgoing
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
        foreach( InUssdDef ussd in incoming )
        {
          message.AppendLine( ussd.ToString() );
        }
      }

      if( outgoing != null )
      {
        foreach( OutUssdDef ussd in outgoing )
        {
          message.AppendLine( ussd.ToString() );
        }
      }
      return message.ToString();
    }

    /// <summary>
    /// Reads through the Incoming property and tolerates a null list by returning null. Otherwise
    /// the first non-null match from an enabled, non-null rule wins.
    /// </summary>
    public InUssdDef IncomingUssd(string message, MobileConnectProfile mcp)
    {
      InUssdDef found = null;
      if (Incoming != null)
      {
        foreach (InUssdDef ussd in Incoming)
        {
          if (ussd != null && ussd.Enabled)
          {
            found = ussd.IsSpecial(message, mcp);
            if (found != null)
            {
              break;
            }
          }
        }
      }
      return found;
    }

    public void Send(L0Hotspot sendWhen, object callingParam, MobileConnectProfile mcp, IConnectionServices iCS)
    {
      try
      {
        foreach (OutUssdDef outs in outgoing)
        {
          if (outs.Enabled && outs.SendWhen == sendWhen)
          {
            // Substitution runs before the number is prefixed below, so placeholders are replaced
            // only in Msg, never in Number.
            string msg = Utilities.ReplaceSpecialVars(outs.Msg, mcp);
            if (callingParam != null)
            {
              msg = msg.Replace("%PARAM%", callingParam.ToString());
            }
            msg = outs.Number + msg; // add short number in front because the messages goes direct to a service at the switch.
            // The lambda resolves to the private static overload because its argument types differ
            // from this method's. Unlike the SMS rule set, nothing is logged before queuing.
            ThreadPool.QueueUserWorkItem(param => Send(outs, msg, iCS));
          }
        }
      }
      catch (Exception ex)
      {
        Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, "Send");
      }
    }

    /// <summary>
    /// Sends msg with the fixed SpecialUSSDSent option and a timeout of 5. Exceptions are traced
    /// rather than rethrown, since nothing waits on this pool thread.
    /// </summary>
    private static void Send(OutUssdDef ussd, string msg, IConnectionServices iCS)
    {
      Tracer tracer = new Tracer();
      try
      {
        int timeout = 5;
        iCS.SendUssdCommand(USSD.SpecialUSSDSent, msg, timeout);
      }
      catch (Exception ex)
      {
        tracer.WriteErrorLine(ex);
      }
      finally
      {
        tracer.Dispose();
      }
    }
  }
}

/*
 * Records the last USSD exchange made through an API. Sent stamps the outgoing text with the
 * current time, and SaveMessage does the same for the reply. Both texts start empty and both times
 * start at DateTime.MinValue, which ToString treats as not yet happened and prints as '-'.
 */
using System;

namespace Galrotro.Platform
{
  public class UssdViaApi
  {
    public UssdViaApi()
    {
      MessageSent = string.Empty;
      MessageReceived = string.Empty;
      TimeSent = DateTime.MinValue;
      TimeReceived = DateTime.MinValue;
    }

    public DateTime TimeSent { get; set; }

    public DateTime TimeReceived { get; set; }

    public string MessageSent { get; set; }

    public string MessageReceived { get; set; }

    /// <summary>
    /// Each call overwrites the previous record, so only the latest exchange is kept.
    /// </summary>
    public void Sent( string message )
    {
      TimeSent = DateTime.Now;
      MessageSent = message;
    }

    public void SaveMessage( string message, MobileConnectProfile mcp )
    {
      MessageReceived = message;
      TimeReceived = DateTime.Now;
    }

    public override string ToString()
    {
      string result = "UssdViaApi";
      if( TimeSent == System.DateTime.MinValue )
      {
        result += " Sent:-";
      }
      else
      {
        // A set entry shows its time to the millisecond, followed by the stored text.
        result += " Sent:" + TimeSent.ToString( "dd/MM/yyyy HH:mm:ss.fff" ) + ": " + MessageSent;
      }
      if( TimeReceived == DateTime.MinValue )
      {
        result += " Rcvd:-";
      }
      else
      {
        result += " Rcvd=" + TimeReceived.ToString( "dd/MM/yyyy HH:mm:ss.fff" ) + ": " + MessageReceived;
      }
      return result;
    }

  }
}

/*
 * Defines the result types: an empty abstract WisprResult base and WisprFailure, which carries a
 * failure type, response code, message body and exception and formats them for logging.
 */
using System;
using System.Text;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;


namespace Galrotro.Core.Internals.ServiceManager
{
  abstract class WisprResult { }

  internal class WisprFailure : WisprResult
  {
    public WisprFailureType type;
    public string messageBody = string.Empty;
    /// <summary>
    /// -1 means no response code was set, and ToString then leaves the code out.
    /// </summary>
    public int responseCode = -1;
    public Exception exception;

    public WisprFailure() {}

    public override string ToString()
    {
      StringBuilder acc = new StringBuilder(128);

      acc.Append("WisprFailure => WisprFailureTyp = ").Append(type).Append(";");

      if( responseCode != -1 )
        acc.Append(" responseCode = ").Append(responseCode.ToString());

      if( ! String.IsNullOrEmpty(messageBody) )
        acc.Append("messageBody = ").Append(messageBody).AppendLine(";");
        
        
      if( exception != null ) 
        acc.AppendLine( exception.ToString() );

      return acc.ToString();
    }
  }
}

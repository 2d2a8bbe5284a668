/*
 * Event data holding a timestamp, a type string, an IMSI and a Guid, all assigned once in the
 * constructor and read-only afterwards because the setters are private.
 */
using System;


namespace Galrotro.DeviceAccess.Interfaces
{
   internal class ReportSmsArrivedEventArgs : EventArgs
   {
      /// <summary>
      /// No argument is checked here, so null type or IMSI values pass straight through to the
      /// properties.
      /// </summary>
      public ReportSmsArrivedEventArgs(DateTime timeStamp, string type, string imsi, Guid guid)
      {
         TimeStamp = timeStamp;
         Type = type;
         Imsi = imsi;
         Guid = guid;
      }

      public DateTime TimeStamp { get; private set; }

      public string Type { get; private set; }

      public string Imsi { get; private set; }

      public Guid Guid { get; private set; }
   }
}

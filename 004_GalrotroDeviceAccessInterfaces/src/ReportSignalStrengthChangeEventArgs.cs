/*
 * Carries one integer signal strength for the signal strength event; the private setter means only
 * the constructor assigns it.
 */
using System;


namespace Galrotro.DeviceAccess.Interfaces
{
   internal class ReportSignalStrengthChangeEventArgs : EventArgs
   {
      public ReportSignalStrengthChangeEventArgs(int signalStrength)
      {
         SignalStrength = signalStrength;
      }

      public int SignalStrength { get; private set; }
   }
}

/*
 * Bit flags, backed by int, for changes the notifier reports.
 */
using System;


namespace Galrotro.Core.Internals.WwanManager
{
   /// <summary>
   /// Eleven single bits from 0x001 to 0x400, so all of them set is 0x7FF; no member is 0, so a
   /// value of 0 carries no change.
   /// </summary>
   [Flags]
   internal enum AbcNotifierChange : int
   {
      NetworkAvailability  = 0x00000001,
      Roaming              = 0x00000002,
      NetworkStatus        = 0x00000004,
      NetworkActivity      = 0x00000008,
      Disestablishing      = 0x00000010,
      Disestablished       = 0x00000020,
      Establishing         = 0x00000040,
      Established          = 0x00000080,
      ThroughputSample     = 0x00000100,
      ErrorOnConnect       = 0x00000200,
      ErrorOnDisconnect    = 0x00000400,
   }
}

/*
 * Bit flags for what started a session; several may be set at once.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   // The change that started a session.
   [Flags]
   internal enum SessionChange
   {
      /// <summary>
      /// Nine single bits from 0x0001 to 0x0100, so all of them set is 0x01FF; 0 names no change.
      /// </summary>
      WisprRetryTimerInvoked     = 0x0001,
      QosWlanConnectionChange    = 0x0002,
      RoutingTableChange         = 0x0004,
      QosTimerInvoked            = 0x0008,
      SimChangeProcessed         = 0x0010,
      GotIdle                    = 0x0020,
      WISPrWLanConnectAllowed    = 0x0040,
      WISPrLoggedIn              = 0x0080,
      ConnectivityChange         = 0x0100,
   }
}

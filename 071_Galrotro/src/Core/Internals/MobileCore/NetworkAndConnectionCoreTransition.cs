/*
 * Bit flags for network and connection changes; each member is its own bit, so all five together
 * make 0x1F and any mix can be tested with &.
 */
using System;

namespace Galrotro.Core.Internals.MobileCore
{
   [Flags]
   internal enum NetworkAndConnectionCoreTransition
   {
      ToBeRemovedNetwork          = 0x0001,
      NetworkSignalStrength       = 0x0002,
      ConnectionData              = 0x0004,
      ConnectionState             = 0x0008,
      ConnectionIsActive          = 0x0010,
   }
}

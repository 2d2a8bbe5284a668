/*
 * Flags for the result of setting the routing table; Error is bit 4, and the top two bits are
 * shared with the other result enums.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum SetRoutingTableResult
      : uint
   {
      NoneOf                = 0x40000000,
      Performable           = 0x00000001,   // 1
      Performing            = 0x00000002,   // 2
      Error                 = 0x00000004,   // 4
      AtLeast               = 0x80000000,
   }
}

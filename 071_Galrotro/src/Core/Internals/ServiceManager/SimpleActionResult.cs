/*
 * Flags for a simple step result; Performed is bit 4, next to Performable and Performing, and
 * NoneOf and AtLeast keep the shared high bits.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum SimpleActionResult
      : uint
   {
      NoneOf      = 0x40000000,
      Performable = 0x00000001,            // 1
      Performing  = 0x00000002,            // 2
      Performed   = 0x00000004,            // 4
      AtLeast     = 0x80000000,
   }
}

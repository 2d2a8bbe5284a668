/*
 * Result flags with just two outcome bits plus the shared NoneOf and AtLeast high bits.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum ExtremelySimpleActionResult
      : uint
   {
      NoneOf      = 0x40000000,
      Performable = 0x00000001,              // 1
      Performing  = 0x00000002,              // 2
      AtLeast     = 0x80000000,
   }
}

/*
 * Flags for the outcome of an intranet check; outcomes use the low bits 1 to 8, while NoneOf and
 * AtLeast take the two top bits, and uint holds 0x80000000.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum CheckIntranetResult
      : uint
   {
      NoneOf      = 0x40000000,
      Performable = 0x00000001,              // 1
      Performing  = 0x00000002,              // 2
      Access      = 0x00000004,              // 4
      NoAccess    = 0x00000008,              // 8
      AtLeast     = 0x80000000,
   }
}

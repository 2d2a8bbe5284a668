/*
 * Flags for the outcome of an anchor point check, stored as uint.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum CheckAnchorPointResult
      : uint
   {
      /// <summary>
      /// NoneOf and AtLeast use the two top bits, well clear of the outcome bits 1 to 16, and have
      /// the same values as in SpecialActionResultFlags.
      /// </summary>
      NoneOf      = 0x40000000,
      Performable = 0x00000001,              // 1
      Performing  = 0x00000002,              // 2
      Access      = 0x00000004,              // 4
      NoAccess    = 0x00000008,              // 8
      Error       = 0x00000010,              // 16
      /// <summary>
      /// 0x80000000 is larger than int.MaxValue, which is why the enum is backed by uint.
      /// </summary>
      AtLeast     = 0x80000000,
   }
}

/*
 * The two high bits shared by every result enum in this namespace, with no outcome bits of its
 * own.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum SpecialActionResultFlags : uint
   {
      NoneOf = 0x40000000,
      AtLeast = 0x80000000,
   }
}

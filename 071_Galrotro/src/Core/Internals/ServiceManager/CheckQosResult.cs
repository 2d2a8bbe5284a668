/*
 * Flags for a QoS check result; Success and ReCheck are separate bits from Performable and
 * Performing, and the top two bits match the other result enums.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum CheckQosResult
      : uint
   {
      NoneOf      = 0x40000000,
      Performable = 0x00000001,              // 1
      Performing  = 0x00000002,              // 2
      Success     = 0x00000004,              // 4
      ReCheck     = 0x00000008,              // 8
      AtLeast     = 0x80000000,
   }
}

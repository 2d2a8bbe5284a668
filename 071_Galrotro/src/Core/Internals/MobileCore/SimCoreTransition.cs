/*
 * Bit flags for SIM changes, with one bit for each member so that several can be reported at once.
 */
using System;


namespace Galrotro.Core.Internals.MobileCore
{
   /// <summary>
   /// The eight bits run from 0x01 to 0x80, so all of them set is 0xFF and fits in one byte; no
   /// member is 0.
   /// </summary>
   [Flags]
   internal enum SimCoreTransition
   {
      ToBeRemovedSim                 = 0x0001,
      Exists                         = 0x0002,
      Status                         = 0x0004,
      Accessible                     = 0x0008,
      ChangingPinIsAllowed           = 0x0010,
      TogglingPinIsAllowed           = 0x0020,
      EnteringPinIsAllowed           = 0x0040,
      EnteringPukIsAllowed           = 0x0080,
   }
}

/*
 * Flags for the routing a session uses.
 */
using System;

namespace Galrotro.Core.Internals.ServiceManager
{
   [Flags]
   internal enum SessionRouting
   {
      Nothing = 0x00000001,
      Default = 0x00000002,
      Wispr   = 0x00000004,
      Qos     = 0x00000008,
      Unknown = 0x00000010,
      /// <summary>
      /// Either ORs all five bits, 1|2|4|8|16 = 0x1F, so (x &amp; Either) != 0 holds for any named
      /// value.
      /// </summary>
      Either  = Nothing | Default | Wispr | Qos | Unknown,
   }
}

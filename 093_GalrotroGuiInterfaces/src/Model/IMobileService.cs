/*
 * Extends the radio service with mobile details: home zone, roaming, packet switching, router
 * flags, network restriction and access technology.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IMobileService : IRadioService
  {
    bool HomeZoneIndicator { get; }
    bool Roaming { get; }
    bool IsPacketSwitching { get; }

    // 3 items valid only
    bool IsRouter { get; }
    bool UseDuImage4Router { get; }
    Allowed NetworkRestriction { get; }
    ConnectionType RadioAccessTechnology { get; }
  }
}

using System;

namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Bits can be combined, e.g. 3 = WarnBefore and WarnExceeded.
  /// </summary>
  [Flags]
  public enum WarningOptions
  {
    None = 0,
    WarnBefore = 1,
    WarnExceeded = 2,
    AdviceUsage = 4,

    // Names the GUI model uses; the usage disclaimer is the advice on usage
    _off = None,
    ShowDisclaimer = AdviceUsage,
    Disclaimer = AdviceUsage,
    BlinkBefore = WarnBefore,
    BlinkWhen = WarnExceeded,
    WarnWhenExceeded = WarnExceeded,
    BeforeRenewal = WarnBefore,
    OnExceeded = WarnExceeded,
    GeneralDisclaimer = AdviceUsage,
  }
}

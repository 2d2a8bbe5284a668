/*
 * Defines the warnings popup in the usage tab's limits area, holding a check-box list with three
 * choices: before renewal, on exceeded, and the general disclaimer. Each option starts with both
 * boolean arguments false, and WarningsToolProvider later sets their state from the selected
 * usage. The popup's key carries the caller's prefix, but the inner list uses a fixed key.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.View.Usage {

  internal sealed class WarningsTool : PopupContainerTool {

    private const string KEY = "UsageRibbonTab.Limits.Warnings";

    private const string KEY_CHECKBOX = "UsageRibbonTab.Limits.Warnings.Options";

    public WarningsTool(IToolbar toolbar, string prefix) 
      : base(prefix + KEY, toolbar) {
        Decoration.Caption = Strings.StrWarnings;
        Decoration.Image = Images.ImgWarnings;
        Decoration.TooltipTitle = Strings.UsageWarningsTooltipTitle;
        Decoration.Tooltip = Strings.UsageWarningsTooltip;
        var optionBeforeRenewal = new Option<WarningOptions>(Strings.StrWarnBefore, WarningOptions.BeforeRenewal, false, false);
        var optionOnExceeded = new Option<WarningOptions>(Strings.StrWarnExceeded, WarningOptions.OnExceeded, false, false);
        var generalDisclaimer = new Option<WarningOptions>(Strings.PrefNotifGencBoxDisclaimer, WarningOptions.GeneralDisclaimer, false, false);

        SetCustomTool(new CheckBoxListTool(KEY_CHECKBOX, new List<IOption> { optionBeforeRenewal, optionOnExceeded, generalDisclaimer }));
      }
  }
}

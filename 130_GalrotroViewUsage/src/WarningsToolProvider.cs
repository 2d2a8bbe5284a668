/*
 * Copies the selected usage's warning flags into the warnings check-box list, sending one option
 * per flag; a null item leaves the list unchanged.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.CommonDialogs;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage
{
    class WarningsToolProvider : OptionsProvider<IUsage>
    {
        
        public WarningsToolProvider(ITool tool)
            : base(tool)
        {
        }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);
            if(item == null)
                return;

            ChangeOption(item, WarningOptions.GeneralDisclaimer);
            ChangeOption(item, WarningOptions.BeforeRenewal);
            ChangeOption(item, WarningOptions.OnExceeded);
        }

        private void ChangeOption(IUsage item, WarningOptions warningOptions)
        {
            // An option is marked set only when every bit of its flag is in item.WarningOptions,
            // so BeforeRenewal|OnExceeded leaves GeneralDisclaimer unset.
            var options = new Option<WarningOptions>(null, warningOptions, (item.WarningOptions & warningOptions) == warningOptions);
            OptionTool.SetOption(options);
        }
    }
}

/*
 * Shows a dial-up device as a labelled row with no checkbox that the user cannot select.
 */
using Galrotro.Core.Contracts;
using Galrotro.Resources;

namespace Galrotro.View.Device
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once InconsistentNaming
    internal sealed class DialUpDeviceControl : DeviceControl
    {
        internal DialUpDeviceControl(IGuiDevice device)
            : base(device)
        {
        }

        public override void UpdateControl()
        {
            base.UpdateControl();
            // With no item, the control keeps whatever the base refresh set.
            if (Item == null)
            {
                return;
            }

            Text = Item.Name;
            IsCheckboxVisible = false;
            IsSelectable = false;
        }
    }
}

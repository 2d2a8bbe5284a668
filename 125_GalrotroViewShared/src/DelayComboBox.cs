/*
 * Combo box for choosing a delay option from its list or by typing digits. SetDelayOptions fills
 * the list and remembers the option flagged Selected, and OnKeyPress and ValidateDelay filter
 * typed text against the injected validator. When the box validates, ValidateAndAccept reads
 * SelectedOption, which either converts valid typed text or takes the chosen item. It then raises
 * PreventWhenNewChanged with that option's value as an int, or otherwise restores the remembered
 * option.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public sealed class DelayComboBox : ComboBox
    {
        /// <summary>
        /// The list shows each option's DisplayName through this ToString.
        /// </summary>
        private class DelayOptionItem
        {
            public IOption Option { get; private set; }

            public DelayOptionItem(IOption option)
            {
                Option = option;
            }

            public override string ToString()
            {
                return Option.DisplayName;
            }
        }
        
        public event Action<int> PreventWhenNewChanged;
        private readonly IValidator validator;

        public IOption SelectedOption
        {
            get
            {
                // Free text is converted only when no item is chosen, and reading this property
                // can show the validator's warning through ValidateDelay.
                if (SelectedItem == null && ValidateDelay())
                    return converter.Convert(Text);

                DelayOptionItem item = SelectedItem as DelayOptionItem;
                return item != null ? item.Option : null;
            }
        }

        private readonly IOptionConverter converter;
        private IOption currentPreventWhenNew;

        public DelayComboBox(IValidator validator, IOptionConverter converter)
            : base()
        {
            new NoContextMenuBehavior().Attach(this);
            RightToLeft = CultureInfo.CurrentCulture.TextInfo.IsRightToLeft
                ? RightToLeft.Yes
                : RightToLeft.No;
           
            this.validator = validator;
            this.converter = converter;
        }

        public void SetDelayOptions(int preventWhenNew, IEnumerable<IOption> delayOptions)
        {
            Items.Clear();
            
            foreach (IOption opt in delayOptions)
            {
                int itemId = Items.Add(new DelayOptionItem(opt));
                
                // If several options are flagged Selected, the last one ends up selected and
                // remembered.
                if (!opt.Selected)
                    continue;
              
                currentPreventWhenNew = opt;
                SelectedIndex = itemId;
            }
        }

        public void ValidateAndAccept()
        {
            if (SelectedOption != null)
            {
                int preventWhenNew = (int)SelectedOption.Value;
                OnPreventWhenNewChanged(preventWhenNew);
                return;
            }
            // With no usable option, reselect the item holding the same option reference as the
            // remembered one and drop the typed text; without a match the selection stays as it
            // is.
            foreach (DelayOptionItem item in Items)
            {
                if (item.Option == currentPreventWhenNew)
                    SelectedItem = item;
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            // Runs before base so that Validating subscribers see the accepted or restored
            // selection; e.Cancel is never set here.
            ValidateAndAccept();
            base.OnValidating(e);
        }

        /// <summary>
        /// Backspace passes through so typed text can still be edited. Non-digits are always
        /// swallowed. A digit is swallowed while non-empty current text fails validation, which is
        /// checked before the new digit lands.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            const char BackspaceCode = '\b';

            if (e.KeyChar == BackspaceCode)
                return;

            if (Char.IsDigit(e.KeyChar))
            {
                // E.g. if the validator rejects "12", typing 3 is blocked, while an empty box
                // always accepts its first digit.
                if (!String.IsNullOrEmpty(Text) && !ValidateDelay())
                    e.Handled = true;
            }
            else
            {
                e.Handled = true;
                base.OnKeyPress(e);
            }
        }

        private bool ValidateDelay()
        {
            if (validator == null)
            {
                return true;
            }

            if (SelectedItem != null)
            {
                return true;
            }

            // An empty box is invalid, so SelectedOption gives null for it.
            if (String.IsNullOrEmpty(Text))
            {
                return false;
            }

            if (!validator.Validate(Text))
            {
                // SelectedItem is always null here, since a chosen item returned above.
                validator.DisplayWarning(SelectedItem);
                return false;
            }

            return true;
        }

        private void OnPreventWhenNewChanged(int preventWhenNew)
        {
            Action<int> handler = PreventWhenNewChanged;

            if (handler != null)
            {
                handler(preventWhenNew);
            }
        }
    }
}

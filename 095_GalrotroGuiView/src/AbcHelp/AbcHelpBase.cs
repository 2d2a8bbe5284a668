/*
 * Base class for the ABC help wizard pages. It holds the shared options object as an IMagicItem
 * and exposes it typed as AbcHelpSelectedOptions. Each page can react through OnMagicItemChanged
 * whenever the item is assigned.
 */
using System;
using System.Text;
using Galrotro.Resources;

namespace Galrotro.Gui.View.AbcHelp
{
    using System.Windows.Forms;
    using Base.Contracts;
    using Data;
    using Interfaces.Common;
    using Interfaces.Model;
    using Interfaces.View;
    using Galrotro.View.Shared;

    internal class AbcHelpBase : WizardContainerBase
    {
        private IMagicItem magicItem;

        public string WizardTitle
        {
            get { return StringsResolverProxy.GetString(Strings.ABCHelp); }
        }

        public UserControl UserControl
        {
            get { return this; }
        }

        public virtual bool ShouldShow
        {
            get { return true; }
        }

        public virtual IMagicItem Item
        {
            get { return magicItem; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // An IMagicItem passes this check only when its runtime type is
                // AbcHelpSelectedOptions itself, which keeps the cast in Options valid.
                if (!value.GetType().IsAssignableFrom(typeof(AbcHelpSelectedOptions)))
                {
                    throw new ArgumentException("Item must be of type AbcHelpSelectedOptions", "value");
                }

                magicItem = value;
                // Pages override this hook to push the newly assigned options into their controls.
                OnMagicItemChanged();
            }
        }

        public AbcHelpSelectedOptions Options
        {
            // Returns null until Item has been set.
            get { return (AbcHelpSelectedOptions)magicItem; }
        }

        protected virtual void OnMagicItemChanged()
        {
        }
    }
}

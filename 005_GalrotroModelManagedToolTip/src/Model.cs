/*
 * Keeps the tooltip location in the shared GUI profile settings and tells subscribers when it is
 * assigned. The getter reads straight from the profile. The setter writes the profile first and
 * then raises ToolTipLocationChanged, on every assignment, even when the value is unchanged.
 */
#region

using System;
using System.Threading;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Model.Options;

#endregion

namespace Galrotro.Model.ManagedToolTip
{
    public class Model : OptionsModelBase, IManagedToolTipModel
    {
        #region Events and Callers

        private EventHandler _toolTipLocationChanged;
        public event EventHandler ToolTipLocationChanged
        {
            // Lock-free subscription: it combines a new delegate from a snapshot of the field and
            // retries if another thread replaced the field first, so concurrent adds are not lost.
            add
            {
                EventHandler original;
                EventHandler added;
                do
                {
                    original = _toolTipLocationChanged;
                    added = (EventHandler) Delegate.Combine(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _toolTipLocationChanged, added, original));
            }
            remove
            {
                EventHandler original;
                EventHandler removed;
                do
                {
                    original = _toolTipLocationChanged;
                    // Removing a handler that was never added gives back the same list, so the
                    // exchange simply stores it unchanged.
                    removed = (EventHandler)Delegate.Remove(original, value);
                }
                while (original != Interlocked.CompareExchange(ref _toolTipLocationChanged, removed, original));
            }
        }

        #endregion Events and Callers

        #region Constructors

        public Model() :
            base(LockMode.ManagedToolTip)
        {
        }

        #endregion Constructors

        #region Properties

        public Data.ToolTipLocation ToolTipLocation
        {
            get { return MisaliaSettings.Profile.Gui.ToolTipLocation; }
            set { OnToolTipLocationChanged(value); }
        }

        #endregion Properties
        #region Functions

        private void OnToolTipLocationChanged(Data.ToolTipLocation location)
        {
            MisaliaSettings.Profile.Gui.ToolTipLocation = location;
            // Copying the field first keeps a concurrent unsubscribe from nulling it between the
            // check and the call.
            EventHandler handler = _toolTipLocationChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion Functions
    }
}

using System;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// The priorities list: one ConnectionControl per module, in rank order, with one selected row; it passes on the
    /// profile its rows select.
    /// </summary>
    internal sealed class ConnectionListControl : ListGroupContainer<IL0RankModule>
    {
        internal event Action<ConnectionControl, IConnectionProfile> SelectedProfileChanged;

        /// <summary>
        /// The selected module's row; null without a selection.
        /// </summary>
        public ConnectionControl SelectedProfileContainer
        {
            get { return SelectedItem == null ? null : ControlOf(SelectedItem) as ConnectionControl; }
        }

        public void Select(ConnectionControl control)
        {
            OnSelectedItemChanged(control);
        }

        /// <summary>
        /// Selects the row at that place of the list; a place past its end selects none.
        /// </summary>
        public void Select(int index)
        {
            OnSelectedItemChanged(this[index]);
        }

        protected override void OnControlAdded(System.Windows.Forms.ControlEventArgs e)
        {
            base.OnControlAdded(e);
            var control = e.Control as ConnectionControl;
            if (control != null)
            {
                control.SelectedProfileChanged += OnSelectedProfileChanged;
                control.SizeChanged += (sender, args) => PositionControls();
            }
        }

        protected override void OnControlRemoved(System.Windows.Forms.ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            var control = e.Control as ConnectionControl;
            if (control != null)
            {
                control.SelectedProfileChanged -= OnSelectedProfileChanged;
            }
        }

        private void OnSelectedProfileChanged(ConnectionControl control, IConnectionProfile profile)
        {
            var handler = SelectedProfileChanged;
            if (handler != null)
            {
                handler(control, profile);
            }
        }
    }
}

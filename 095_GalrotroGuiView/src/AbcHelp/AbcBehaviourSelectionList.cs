/*
 * A list of switching-behaviour items in which a mode can be selected from code. Whenever any
 * child control changes size, it re-runs the base class's PositionControls so that the items stay
 * laid out.
 */
using System;
using System.Windows.Forms;

namespace Galrotro.Gui.View.AbcHelp
{
    using Data;
    using Base.Contracts;
    using Interfaces.Common;
    using Interfaces.View;
    using Interfaces.Model;
    using Galrotro.View.Shared;

    internal sealed class AbcBehaviourSelectionList : ListGroupContainer<SwitchingBehaviourMode>
    {
        public void Select(SwitchingBehaviourMode mode)
        {
            OnSelectedItemChanged(ControlOf(mode));
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            if (e.Control != null)
            {
                // when the control is resized for whatever reason, fix the rest of the list.
                e.Control.Resize += ItemResized;
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            if (e.Control != null)
            {
                // Detaching here stops a removed control's later resizes from re-laying out this
                // list, and stops its event from holding a reference to the list.
                e.Control.Resize -= ItemResized;
            }
        }


        void ItemResized(object sender, EventArgs e)
        {
            PositionControls();
        }
    }
}

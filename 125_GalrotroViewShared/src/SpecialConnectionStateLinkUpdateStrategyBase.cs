/*
 * Holds the visibility, text and special state that link update strategies fill in; it starts
 * hidden, with empty text and no special state.
 */
using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
    public class SpecialConnectionStateLinkUpdateStrategyBase
    {
        public bool Visible { get; protected set; }
        public string Text { get; protected set; }
        public SpecialState SpecialState { get; protected set; }

        public SpecialConnectionStateLinkUpdateStrategyBase()
        {
            this.Visible = false;
            this.Text = String.Empty;
            this.SpecialState = SpecialState.None;
        }

        /// <summary>
        /// Text is not cleared here, so callers must set it whenever it should change.
        /// </summary>
        protected void Reset()
        {
            this.SpecialState = SpecialState.None;
            this.Visible = false;
        }
    }
}

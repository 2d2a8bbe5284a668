using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;

namespace Galrotro.View.Shared
{
	/// <summary>
	/// Base for user controls where ReplaceClickBy leaves exactly one Click handler bound.
	/// </summary>
	public class ExtendedUserControl : UserControl 
	{
		/// <summary>
		/// Gets sets a new text of the control
		/// </summary>
		[Category("Appearance")]
        public override string Text
		{
			get
			{
                return base.Text;
			}
			set
			{
                base.Text = value;
			}
		}

        /// <summary>
        /// Fired when the control is clicked and allows binding the
        /// event handler to this control event
        /// </summary>
        public virtual event EventHandler ReplaceClickBy
        {
            add
            {
                // Every existing Click handler is removed first, including handlers added directly
                // to Click, so the new handler ends up as the only one.
                ClearEvent();

                Click += value;
            }
            remove
            {
                // The given handler is ignored. All Click handlers are cleared.
                ClearEvent();
            }
        }

        /// <summary>
        /// Removes all bindings to the "Click" event
        /// </summary>
        protected virtual void ClearEvent()
        {
            BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.NonPublic;
            // This relies on the non-public static "EventClick" key of Control. If that field is
            // not found, nothing is cleared.
            FieldInfo eventClickField = typeof(Control).GetField("EventClick", bindingFlags);

            if (eventClickField == null)
            {
                return;
            }

            object eventClickKey = eventClickField.GetValue(this);
            bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
            PropertyInfo eventsProperty = GetType().GetProperty("Events", bindingFlags);

            EventHandlerList handlers = (EventHandlerList)eventsProperty.GetValue(this, null);

            // The list stores one combined delegate per key, so removing it drops all Click
            // handlers at once.
            handlers.RemoveHandler(eventClickKey, handlers[eventClickKey]);

        }
	}
}

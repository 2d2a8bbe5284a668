/*
 * Applies a user-chosen larger font to a form and its child controls when the form loads. Attach
 * hooks Load and Disposed only for a Form; any other control is stored and nothing else happens.
 * FormLoad reads the preference and sets the form font, then copies that font to each child,
 * logging and skipping failures one at a time.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.DataAccessor;
using Galrotro.Platform;

namespace Galrotro.View.Shared
{
    public class LargeFontBehavior : ControlBehaviorBase, IBehavior
    {
        public override void Attach(Control c)
        {
            Control = c;
            var form = Control as Form;
            if (form == null)
            {
                return;
            }
            form.Load += FormLoad;
            Control.Disposed += ControlDisposed;
        }
        public override void Detach()
        {
            var form = Control as Form;
            if (form == null)
            {
                // For a control that is not a Form, the stored reference is left in place.
                return;
            }
            form.Load -= FormLoad;
            Control.Disposed -= ControlDisposed;
            Control = null;
        }
        void FormLoad(object sender, EventArgs e)
        {
            bool useLargerFont = false;
            try
            {
                //get users preference for large font 
                useLargerFont = EnvironmentData.GetInstance().Languages.UseLargerFont;
                if (useLargerFont)
                {
                    //10pt Tahoma is larger than the default font
                    Control.Font = new Font("Tahoma", 10);
                }
            }
            catch (Exception ex)
            {
                UserInterfaceLog.GetLogger().Log(TraceLevel.Error, ex, "Unable to apply larger font!");
            }

            // If reading the preference throws, useLargerFont stays false; if only the font
            // assignment throws, the children still get the form's current font.
            if (useLargerFont)
            {
                //Ensure that all child controls are set to the larger font so its not cut off
                foreach (var child in Diagnostic.GetChildControls(Control))
                {
                    try
                    {
                        child.Font = Control.Font;
                    }
                    catch (Exception ex)
                    {
                        UserInterfaceLog.GetLogger().Log(TraceLevel.Error, ex, "Unable to apply larger font!");
                    }
                }
            }
        }
    }
}

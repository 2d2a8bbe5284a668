/*
 * Sets up the APN variant of the credential dialog. The constructor fills the window title from
 * the resource resolver and the heading and description from Strings, then places the buttons. Any
 * exception during setup is logged and swallowed, so the form can still open with some texts
 * unset.
 */
using System;
using System.Windows.Forms;
using System.Text;

using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    public sealed class EnterApnCredentials : EnterCredentials
    {
        #region constructors and destructors
        public EnterApnCredentials()
        {
            using (var log = new Tracer())
            {
                try
                {
                    // Heading
                    Text = Resources.StringsResolverProxy.GetString(Resources.Strings.ApnAuthenticationTitle);

                    // Header
                    lblHeading.Text = Strings.ApnCredentialsRequired;

                    // Description.
                    lblDescription.Text = Strings.ApnCredentialsRequiredDescription;

                    // Grows the client height if the buttons would not fit below the
                    // save-credentials checkbox, then places Cancel at the right and OK to its
                    // left.
                    PositionButtons();
                }
                catch (Exception ex)
                {
                    log.WriteErrorLine(ex);
                }
            }
        }
        #endregion
    }
}

/*
 * Enums for notification windows: gradient directions and the reasons a progress window closes.
 */
using Galrotro.LogEngine;
using System.Windows.Forms;
using Galrotro.Gui;

namespace Galrotro.CommonDialogs.Notifications
{
    public enum GradientMode
    {
        Vertical = 0,
        VerticalCenter = 1,
        Horizontal = 2,
        HorizontalCenter = 3,
        Diagonal = 4
    }

    public enum ProgressClosingReason
    {
        /// <summary>
        /// Only three distinct values exist; the later names alias them, so a switch holds one case
        /// per value.
        /// </summary>
        AutoCancel = 0,
        UserCancel = 1,
        Application = 2,

        // Names the application host uses
        ReasonWanConnectionFinished = Application,

        // Names the GUI models (006, 028) use
        TimerElapsed = AutoCancel,
        UserCanceled = UserCancel,
        ResetTaskFinished = Application,
        Completed = Application,
    }
}

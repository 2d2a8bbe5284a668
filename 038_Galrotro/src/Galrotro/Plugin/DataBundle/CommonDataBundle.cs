/*
 * Holds the fixed texts, timeout and match patterns for a data-bundle purchase dialog, plus
 * settable Number, Message, Plugin and Simu that the caller assigns before the dialog is used.
 * GetChildControls flattens a control tree so derived forms can search nested controls.
 */
using Galrotro.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;

namespace Galrotro.Plugin.DataBundle
{
    public class CommonDataBundle : Form
    {
        public string Title { get { return "Select once-off data bundle"; } }

        public string ErrorMessage { get { return "Data bundle could not be processed properly. \r\nIf this error persists, please contact Support at your mobile network operator.\r\n\r\nSupport information:"; } }

        public string TimeoutMessage { get { return "Data bundle could not be processed properly.\n\nPlease try entering your code again in a few minutes.\n\nIf this error persists, please contact Support at your mobile network operator."; } }

        public string Link { get { return "http://www.mobile-operator.example/portal/site/bundles/?selected=2_a3&ciFormat=format6&ht=t"; } }

        /// <summary>
        /// The derived form treats this as seconds: the progress bar maximum, one timer tick per
        /// second, and the timeout passed to the send call.
        /// </summary>
        public int Timeout { get { return 60; } }

        /// <summary>
        /// Matched with Contains against a lower-cased reply, so it must itself be lower case to
        /// match.
        /// </summary>
        public string OkPattern { get { return "transaction successful"; } }

        public string ErrorPattern { get { return "error occured"; } }

        public string Number { get; set; }

        public string Message { get; set; }

        public IPlugin Plugin
        {
            get;
            set;
        }

        public Simulation Simu
        {
            get;
            set;
        }

        /// <summary>
        /// Builds a depth-first, pre-order list: the control itself first, then each child's
        /// subtree in Controls order. For example, a form holding a panel that holds a button gives
        /// [form, panel, button].
        /// </summary>
        internal static Control[] GetChildControls(Control ctrl)
        {
            ArrayList controlList = new ArrayList();
            controlList.Add(ctrl);

            foreach (Control childCtrl in ctrl.Controls)
            {
                controlList.AddRange(GetChildControls(childCtrl));
            }
            return (Control[])controlList.ToArray(typeof(Control));
        }

    }
}

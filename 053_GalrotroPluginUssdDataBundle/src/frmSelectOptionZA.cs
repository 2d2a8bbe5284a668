/*
 * Fields shared between the UI thread and the background send: the result state, the reply and its
 * code, the timer and its tick count.
 */
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Plugin.UssdDataBundle
{
    public partial class frmSelectOptionZA : CommonDataBundle
    {
        private L0TwoWayState RC;
        private Timer myTimer;
        private int secondsTimeout;
        private UssdResultCode ussdResultCode;
        private System.ComponentModel.IContainer components;

        private string responseMessage = string.Empty;
    }
}

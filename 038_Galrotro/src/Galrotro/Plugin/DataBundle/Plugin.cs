/*
 * Opens a purchase dialog for a phone number and message, choosing the dialog by the current
 * network code (PLMN). Execute gets the Simulation instance registered under Name. It takes the
 * PLMN from that instance's test data when simulation is enabled, and from its current PLMN
 * otherwise. It then splits the parameter into number and message, hands both to the chosen dialog
 * along with the plugin and the simulation, and shows the dialog modally. Dialogs report their
 * result text back through Parameter.
 */
using System;
using System.Windows.Forms;
using Galrotro.Data;

namespace Galrotro.Plugin.DataBundle
{
    public class Plugin : IPlugin
    {
        /// <summary>
        /// Set again on every Execute call, so it always refers to the instance used by the last
        /// call.
        /// </summary>
        private Simulation simulation;
        private string plmn = string.Empty;

        public Plugin()
        {
        }

        #region IDispose


        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        ~Plugin()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Holds no resources, so both the Dispose() path and the finalizer path do nothing here.
        /// </summary>
        protected void Dispose(bool disposing)
        {
        }
        #endregion

        #region IPlugin Members

        public void Initialize()
        {
        }

        public string Name
        {
            get { return "DataBundle"; }
        }

        /// <summary>
        /// Cleared to null at the start of each Execute; the Ghana dialog writes its reply or error
        /// text here.
        /// </summary>
        public string Parameter
        {
            get; set;
        }

        /// <summary>
        /// Returns null after the dialog closes or when the PLMN is unknown, and returns the caught
        /// exception instead of throwing it.
        /// </summary>
        public object Execute(object param)
        {
            CommonDataBundle dlg = null;
            this.plmn = string.Empty;
            string message = string.Empty;

            LogEngine.Tracer tracer = new Galrotro.LogEngine.Tracer(param);
            try
            {
                this.simulation = Simulation.GetInstance(Name);

                if (this.simulation.Enabled)
                {
                    this.simulation.ReadTestData();
                    this.plmn = this.simulation.Plmn;
                }
                else
                {
                    this.plmn = this.simulation.CurrentPlmn;
                }

                Parameter = null;
                string message2 = param.ToString();
                string phone = message2;
                // Only the first colon splits: "123:a:b" gives phone "123" and message "a:b"; with
                // no colon the whole string is the phone and the message stays empty.
                int p1 = message2.IndexOf(':');
                if (p1 >= 0)
                {
                    phone = message2.Substring(0, p1);
                    message = message2.Substring(p1 + 1, message2.Length - p1 - 1);
                }
                tracer.WriteTraceLine("Phone=" + phone + ";Msg=" + message + ";Plmn=" + this.plmn);
                // An unmatched PLMN logs an error and returns without showing any dialog; finally
                // still disposes the tracer.
                switch (this.plmn)
                { 
                    case "21401": dlg = new frmDataBundleES(); break;
                    case "27201": dlg = new frmDataBundle(); break;
                    case "65501": dlg = new frmSelectBundleZA(); break;
                    case "62002": dlg = new frmDataBundleGhana(); break;
                    default: 
                        tracer.WriteErrorLine("PLMN " + this.plmn + " not definded!");
                        return null;
                }
                
                dlg.Plugin = this;
				dlg.Number = phone;
                dlg.Message = message;
                dlg.Simu = this.simulation;
                dlg.ShowDialog();
                dlg.Close();
                // Nulled so the finally block does not close the dialog a second time.
                dlg = null;
                return null;
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
                return ex;
            }
            finally
            {
                // Only reached with a live dialog when an exception was thrown after the dialog
                // was created.
                if (dlg != null)
                {
                    dlg.Close();
                    dlg = null;
                }
                tracer.Dispose();
            }
        }
        #endregion
    }
}

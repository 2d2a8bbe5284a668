/*
 * Shows a modal dialog in which the user enters a bundle code, using the message passed to Execute
 * as the dialog's template. Execute clears Parameter, then hands the dialog this plugin and the
 * message text. The dialog writes the reply text or the error text back into Parameter before it
 * closes. Execute returns null when the dialog closes and returns the caught exception when
 * something fails. The dispose pattern releases nothing.
 */
#region using
using System;
using Galrotro.Data;
using Galrotro.LogEngine;
#endregion

namespace Galrotro.Plugin.UssdDataBundle
{
    public class DataBundle : IPlugin
    {
        #region Construction
        public DataBundle()
        {
            using (Tracer t = new Tracer("DataBundle"))
            {
            }
        }

        ~DataBundle()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool disposing)
        {
            // the place to cleanup managed and unmanaged object, when needed
        }
        #endregion

        #region IPlugin

        public void Initialize()
        {
            using (Tracer t = new Tracer())
            try
            {
                t.WriteTraceLine(Parameter);
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
            }
        }

        public string Name { get { return "DataBundle"; } }

        /// <summary>
        /// Execute resets this to null before each dialog, and the form then stores the USSD reply
        /// or error text here. Initialize only traces it.
        /// </summary>
        public string Parameter { get; set; }
        
        public object Execute(object param)
        {
            frmDataBundle frmDataBundle = null;
            using (Tracer t = new Tracer(param))
            try
            {
                // Clearing it first keeps a reply from an earlier run from showing up if the form
                // never sets a new one.
                this.Parameter = null;
                string operatorMsg = param.ToString();
                t.WriteTraceLine("Msg=" + operatorMsg);
                frmDataBundle = new frmDataBundle { Plugin = this, Message = operatorMsg };
                frmDataBundle.ShowDialog();
                frmDataBundle.Close();
                frmDataBundle = null;
                return null;
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
                // The exception is returned rather than rethrown, so callers must check the result
                // type.
                return ex;
            }
            finally
            {
                // This is reached only when an exception left the form open, because the normal
                // path already sets it to null.
                if (frmDataBundle != null)
                {
                    frmDataBundle.Close();
                    frmDataBundle = null;
                }
            }
        }

        #endregion
    }
}

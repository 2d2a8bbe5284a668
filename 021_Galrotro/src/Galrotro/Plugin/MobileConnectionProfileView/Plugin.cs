using System;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using System.Windows.Forms;
using Galrotro.Platform;
using System.Collections;

namespace Galrotro.Plugin.MobileConnectionProfileView
{
    #region Interface Methods and Member variables

    /// <summary>
    /// Enables or disables the network panel depending on whether the device model has changed
    /// </summary>
    public class Plugin : IL0Plugin
    {
        #region Interface Methods and Member variables

        /// <summary>
        /// Implements standard .NET Dispose pattern via calling of protected Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            // Call virtual method Dispose(bool)
            Dispose(true);
            // After an explicit Dispose the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Implements Finalizer.
        /// </summary>
        ~Plugin()
        {
            // Call virtual method Dispose(bool)
            Dispose(false);
        }

        /// <summary>
        /// Called from Dispose() and Finalizer. Performs actual object cleanup.
        /// </summary>
        /// <param name="disposing">disposing is true if called from Dispose(), false if from Finalizer.</param>
        protected void Dispose(bool disposing)
        {
        }
        
        /// <summary>
        /// Performs actual plugin initialization
        /// </summary>
        public void Initialize()
        {
        }

        public string Name
        {
            get
            {
                return "MobileConnectionProfileView";
            }
        }

        /// <summary>
        /// The current device model
        /// </summary>
        public string Parameter
        {
            get;
            set;
        }

        /// <summary>
        /// Enables or disables the network panel of the given control,
        /// disabling it when the device model equals the last used one
        /// </summary>
        public object Execute(object param)
        {
            Tracer currentTracer = new Tracer(param);
            try
            {
                currentTracer.WriteTraceLine(this.Parameter);

                bool isEnable = true;

                // Get the last model, if it has not changed disable the connection panel
                string modelLast = RegistryData.ReadLastRecentlyUsed("Model", false);
                // Null is mapped to empty so the later comparison never dereferences null.
                if (string.IsNullOrEmpty(modelLast))
                    modelLast = string.Empty;
                else
                    modelLast = modelLast.Trim().ToUpperInvariant();

                var model = this.Parameter;
                if (string.IsNullOrEmpty(model))
                    model = string.Empty;
                else
                    model = model.Trim().ToUpperInvariant();

                // An empty last model never disables the panel, even when the given model is also
                // empty. Both sides are trimmed and upper-cased first, so " abc " and "ABC" count
                // as the same model.
                if ((!string.IsNullOrEmpty(modelLast) ) && (modelLast == model))
                    isEnable = false;

                currentTracer.WriteTraceLine(string.Concat("MobileConnectionProfileView check ",model, " is ", modelLast, "; enabled=", isEnable ));

                // Get the device connection panel and enable or disable it
                Control[] oChildControls = GetChildControls((Control)param);
                // The list holds param itself and all its descendants, so every control named
                // "panelNetwork" at any depth gets the same state.
                foreach (Control oControl in oChildControls)
                {
                    if ((oControl.Name == "panelNetwork"))
                    {
                        oControl.Enabled = isEnable;
                    }                    
                }
                return null;
            }
            catch (Exception e)
            {
                currentTracer.WriteErrorLine(e);
                // Failures are returned, not thrown. Null means success, and a non-Control param
                // ends up here as an InvalidCastException.
                return e;
            }
            finally
            {
                // The tracer is disposed on both the success and the error path.
                currentTracer.Dispose();
            }
        }

        /// <summary>
        /// Gets all child controls 
        /// </summary>
        /// <param name="ctrl">Parent control to search for children</param>
        /// <returns>control array</returns>
        private Control[] GetChildControls(Control ctrl)
        {
            ArrayList array = new ArrayList();
            // The parent goes in before its children, so the result is depth-first with the root
            // at index 0.
            array.Add(ctrl);
            foreach (Control childControl in ctrl.Controls)
            {
                array.AddRange(GetChildControls(childControl));
            }
            return (Control[])array.ToArray(typeof(Control));
        }
        #endregion

    }
    #endregion
}

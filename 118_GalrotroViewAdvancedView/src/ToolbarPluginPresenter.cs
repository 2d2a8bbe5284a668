/*
 * Sets up the "Toolbar" plugin during construction. When the profile has one with automatic start
 * mode, the plugin is activated and run against the toolbar and the current settings profile.
 */
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Contracts.View;

namespace Galrotro.View.AdvancedView
{
        public class ToolbarPluginPresenter
        {


            private readonly IToolbar toolbar;
            public ToolbarPluginPresenter(IToolbar toolbar)
            {
                //The overhead Menu bar and toolbar
                this.toolbar = toolbar;

                // Check if there are active plugins
                if (OpcoSettings.Profile.OpcoPlugins.Count > 0)
                {
                    //Look for a specific plugin
                    QualaliaPlugin theTab = OpcoSettings.Profile.OpcoPlugins["Toolbar"];
                    // A null lookup result or a non-automatic start mode leaves the toolbar
                    // untouched.
                    if (theTab != null && theTab.StartMode == StartPlugin.Automatic)
                    {
                        // Activate runs before Execute.
                        theTab.Activate();
                        theTab.Execute(this.toolbar, MisaliaSettings.Profile);
                    }
                }
            }
        }
}

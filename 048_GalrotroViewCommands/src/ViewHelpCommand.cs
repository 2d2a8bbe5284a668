using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// This class holds the command which will cause the help file to be shown.
    /// </summary>
    internal sealed class ViewHelpCommand : ICommand
    {
        /// <summary>
        /// This field holds the Qualalia Logger.
        /// </summary>
        private static readonly Logger mcLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileConnect);
        /// <summary>
        /// One factory per command; its lookup table is filled once in the factory constructor.
        /// </summary>
        private readonly HelpContextFactory factory;

        /// <summary>
        /// This filed holds the advanced window to open the help file with.
        /// </summary>
        private readonly IAdvancedView advancedView;

        /// <summary>
        /// This constructor initializes the field handler.
        /// </summary>
        /// <param name="view">This objects holds the advanced to open the help file with.</param>
        public ViewHelpCommand(IAdvancedView view)
        {
            advancedView = view;
            factory = new HelpContextFactory();
        }

        #region ICommand Members

        /// <summary>
        /// This method shows the help file for the Command Center.
        /// </summary>
        /// <param name="tag">Takes the index to the help file's HTM link.</param>
        public void Execute(params object[] tag)
        {
            try
            {
                // Views without IHelpContextProvider still get help, with a null context that
                // falls back to the default topic.
                var helpProvider = this.advancedView as IHelpContextProvider;

                if(helpProvider == null)
                {
                    mcLogger.Log(TraceLevel.Warning, "Tried to get help context from a window that does not support IHelpContextProvider: {0}", this.advancedView.Name);
                }

                // A null or unknown context maps to the table-of-contents welcome entry, so help
                // is never null here.
                HelpContext help = this.factory.CreateHelpContext(helpProvider == null ? null : helpProvider.HelpContext);
                // Which help file opens depends on the current language data; the view cast gives
                // null if the view is not a Form.
                DisplayMessages.ShowHelp(this.advancedView as Form, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, help.Navigator, help.Parameter);
            }
            catch(Exception ex)
            {
                // Logged and swallowed so a help failure never takes down the window.
                mcLogger.Log(TraceLevel.Error, ex, "HelpButtonPushed");
            }
        }

        #endregion
    }
}

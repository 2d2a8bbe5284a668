/*
 * Opens help for the current view. On execute, a factory turns the view's help context into a
 * navigator and parameter, which are passed with the language's help file to the help dialog. Any
 * failure is logged rather than thrown.
 */
using System;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using System.Diagnostics;
using Galrotro.CommonDialogs;
using Galrotro.Platform;
using Galrotro.Base.Contracts;

namespace Galrotro.View.Commands
{
	internal sealed class HelpButton : ICommand
	{
        private static Logger mcLogger;
        private readonly HelpContextFactory factory;
		private readonly IAdvancedView view;
		
        public HelpButton(IAdvancedView view)
		{
			this.view = view;
            factory = new HelpContextFactory();
            mcLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiLogger);
		}

		public void Execute(params object[] tag)
		{
			try
			{
                // The cast throws if the view does not implement IHelpContextProvider; the catch
                // below only logs that exception.
                HelpContext helpContext = factory.CreateHelpContext(((IHelpContextProvider)view).HelpContext);
                DisplayMessages.ShowHelp(null, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, helpContext.Navigator, helpContext.Parameter);
			}
			catch (Exception e)
			{
				mcLogger.Log(TraceLevel.Error, e, "HelpButtonPushed");
			}
		}
	}
}

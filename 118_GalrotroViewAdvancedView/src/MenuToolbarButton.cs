/*
 * A toolbar button that logs each click at verbose level and then runs its command, passing in the
 * presenter it was built with. Cloning goes through the private key-only constructor and then
 * InitializeFrom, which copies the presenter reference before the base class copies the rest.
 */
using System;
using System.Diagnostics;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.View.Shared;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.AdvancedView
{
	public sealed class MenuToolbarButton : ToolbarButton
	{
		#region Constructors
		/// <summary>
		/// Only Clone calls this constructor; the presenter stays null until InitializeFrom copies
		/// it from the source.
		/// </summary>
		private MenuToolbarButton(string key)
			: base(key)
		{

		}

		public MenuToolbarButton(string key, Toolbar toolbar, Contracts.Common.ICommand command, IFunctionProvider presenter)
			: base(key, toolbar, command)
		{
			if (presenter == null)
			{
				throw new ArgumentNullException("presenter");
			}

			this.presenter = presenter;

			// This line follows the null check, so reading presenter.Function cannot fail on a
			// null presenter.
			this.SharedProps.KeyTip = this.presenter.Function.KeyTip;
			
		}
		#endregion

		protected override void OnToolClick(ToolClickEventArgs e)
		{
			logger.Log(TraceLevel.Verbose, "Tool clicked: {0}", this.Key);
			
			// Execute the command
			if (this.Command != null)
			{
                // The presenter, not the button, is the command's argument; a button with no
                // command does nothing beyond logging.
                this.Command.Execute(presenter);
			}
		}




		protected override ToolBase Clone(bool cloneNewInstance)
		{
			MenuToolbarButton newObject = new MenuToolbarButton(this.Key);

			newObject.InitializeFrom(this, cloneNewInstance);

			return newObject;
		}

		protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance)
		{
			// verify that the tool is a MenuToolbarButton object
			if (!typeof(MenuToolbarButton).IsAssignableFrom(sourceTool.GetType()))
				throw new ArgumentException("sourceTool");

			MenuToolbarButton oSource = (MenuToolbarButton)sourceTool;


			this.presenter = oSource.presenter;

			base.InitializeFrom(sourceTool, cloneNewInstance);
		}



		

		private IFunctionProvider presenter;
		/// <summary>
		/// All instances share this logger, which the static constructor sets once.
		/// </summary>
		private static Logger logger;

		static MenuToolbarButton()
		{
			logger = Logger.GetLogger(CommonStrings.GuiLoggerName, CommonStrings.GuiLoggerId);
		}
	}
}

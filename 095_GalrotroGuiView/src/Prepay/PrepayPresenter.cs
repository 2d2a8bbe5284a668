/*
 * Builds the prepay page and keeps it in step with the model. At construction it turns the model's
 * custom programs into ribbon groups and custom-view groups. The ribbon groups are wrapped in a
 * tab that becomes the presenter's function, and USSD tools from both builders are gathered into
 * one tools presenter. Model events then switch USSD tools on or off, show HTML and update the
 * tab's visibility.
 */
using System;
using System.Collections.Generic;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.Prepay
{
	internal sealed class PrepayPresenter : FunctionProviderBase<IPrepayPageView, IPrepayModel>
	{
		private const string CustomViewKeyTip = "R";
		private readonly Toolbar toolbar;
		private readonly UssdToolsPresenter ussdToolsPresenter;
		private readonly IOpCoButtonInstancesManager opCoButtonInstancesManager;
		private readonly IManagedToolTipLogicModel managedToolTip;

		internal PrepayPresenter(
			Toolbar toolbar,
			IPrepayPageView view,
			IPrepayModel model,
			string displayName,
			IOpCoButtonInstancesManager opCoButtonInstancesManager,
			IManagedToolTipLogicModel managedToolTip) : base(view, model, displayName)
		{
			this.toolbar = toolbar;
			this.opCoButtonInstancesManager = opCoButtonInstancesManager;
			this.managedToolTip = managedToolTip;

			// Created before CreateGuiElements, because both group builders hand their USSD tools
			// to it through AddTool.
			ussdToolsPresenter = new UssdToolsPresenter();
			model.QualaliaProgramsUpdated += ModelQualaliaProgramsUpdated;

			Model.UssdEnabled += enabled => ussdToolsPresenter.EnableOrDisableUssdTools(enabled);
			Model.DisplayHtml += url => View.DisplayHtml(url);

			// CreateRibbonTab sets Function while this runs, so the visibility check below sees
			// the new tab. If group creation failed, Function stays null.
			CreateGuiElements();

			// Visibility follows the model: shown only when the account has prepay and the
			// function is enabled.
			if (Function != null)
				Function.Visible = Model.HasPrepay && Model.IsFunctionEnabled;
			View.Init();
		}

		protected override void OnFunctionChanged(IFunction function)
		{
			base.OnFunctionChanged(function);

			if (function == null)
				return;
			// Unlike the constructor and the update handler, this checks only IsFunctionEnabled,
			// not HasPrepay.
			function.Visible = Model.IsFunctionEnabled;
		}

		protected override void Activate()
		{
			base.Activate();

			Uri htmlPage = Model.HtmlPage;
			// With no page, nothing is shown and no connection check is started.
			if (htmlPage == null)
				return;

			// Showing the page is passed to the model as a callback of the connection check.
			Model.StartConnectionCheck(() => View.DisplayHtml(htmlPage));
		}

		private void CreateGuiElements()
		{
			using (var tracer = new Tracer())
				try
				{
					// Stops here if a function already exists, so the groups are built at most
					// once.
					if (Function != null)
						return;

					var templateFactory = new GroupTemplateFactory(Model.CustomViewGroupName1, 
						Model.CustomViewGroupName2, Model.CustomViewGroupName3, Model.CustomViewGroupName4);

					var ribbonGroupsBuilder = new RibbonGroupsBuilder(toolbar, opCoButtonInstancesManager);

					var customViewGroupsBuilder = new CustomViewGroupsBuilder(Model.ShowGroupNamesOnView, opCoButtonInstancesManager, managedToolTip);

					// All handlers are attached before CreateGroups, so the templates it produces
					// reach both builders.
					templateFactory.GroupTemplatesCreated += ribbonGroupsBuilder.CreateRibbonGroups;
					templateFactory.GroupTemplatesCreated += customViewGroupsBuilder.CreateCustomViewGroups;

					ribbonGroupsBuilder.RibbonGroupsCreated += CreateRibbonTab;
					ribbonGroupsBuilder.UssdToolCreated += ussdToolsPresenter.AddTool;

					customViewGroupsBuilder.CustomViewGroupsCreated += CreateCustomView;
					customViewGroupsBuilder.UssdToolCreated += ussdToolsPresenter.AddTool;

					templateFactory.CreateGroups(Model.CustomPrograms, ExecutePrepayCommand, Model.IsUssdAvailable);
				}
				catch (Exception ex)
				{
					// The error is logged and not rethrown. The presenter then has no tab, which
					// the null checks elsewhere allow for.
					tracer.WriteErrorLine(ex);
				}
		}

		private void CreateCustomView(IList<ICustomViewGroup> customViewGroups)
		{
			View.DisplayButtonGroups(customViewGroups);
		}

		private void CreateRibbonTab(List<IGroup> groups)
		{
			var tab = new Tab("PrepayTab", toolbar, groups, Model.CustomViewName);
			tab.KeyTip = CustomViewKeyTip;
			tab.HelpContextName = Strings.StrPrepayTabName;
			// Shown only when the account has prepay and the function is enabled;
			// ModelQualaliaProgramsUpdated applies the same rule later.
			tab.Visible = Model.HasPrepay && Model.IsFunctionEnabled;
			Function = tab;
		}

		private void ModelQualaliaProgramsUpdated()
		{
			// Function is null here if group creation failed; there is then no tab to update.
			if (Function != null)
				Function.Visible = Model.HasPrepay && Model.IsFunctionEnabled;
		}

		private void ExecutePrepayCommand(IProgram button)
		{
			// Pressing a program button runs it through the model.
			Model.Execute(button);
		}
	}
}

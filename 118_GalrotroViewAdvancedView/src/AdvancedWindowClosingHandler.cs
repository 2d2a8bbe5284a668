/*
 * Decides what happens when the advanced window is asked to close. Unless the request is already
 * cancelled, it first asks the active presenter, if it needs model updates, to push its state into
 * the model, and saves the toolbar visibility if the user minimized the ribbon. It then either
 * hides the window or passes the request to the model. Subscribers to FormClosing are notified
 * unless the window is hidden.
 */
namespace Galrotro.View.AdvancedView
{
using System;
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;

internal sealed class AdvancedWindowClosingHandler
	: IFormClosingHandler
{
	public event Action<FormClosingEventArgs> FormClosing;

	public AdvancedWindowClosingHandler(IAdvancedView advancedView,
		IGuiModel guiModel)
	{
		this.advancedView = advancedView;
		this.guiModel = guiModel;
	}

	public void ProcessFormClosing(FormClosingEventArgs e)
	{
		if (!e.Cancel)
		{
			IRequiresModelUpdates presenter =
				this.advancedView.ActivePresenter as IRequiresModelUpdates;

			if (presenter != null)
			{
				presenter.UpdateModel();
			}

			if (advancedView.Toolbar.MinimizedRibbonStateInitiatedByUser)
			{
				guiModel.ToolbarVisible = !advancedView.Toolbar.IsMinimized;
			}

			if (e.CloseReason == CloseReason.UserClosing &&
				guiModel.HideWhenCloseButtonClicked)
			{
				// Cancelling keeps the form alive, and the early return means neither the model
				// nor FormClosing subscribers see this request.
				e.Cancel = true;
				advancedView.Hide();
				return;
			}

			this.guiModel.FormClosing(e);
		}

		OnFormClosing(e);
	}

	private readonly IAdvancedView advancedView;
	private readonly IGuiModel guiModel;

#region Events

	private void OnFormClosing(FormClosingEventArgs e)
	{
		Action<FormClosingEventArgs> handler = this.FormClosing;
		if (handler != null)
		{
			handler(e);
		}
	}

#endregion
}
}

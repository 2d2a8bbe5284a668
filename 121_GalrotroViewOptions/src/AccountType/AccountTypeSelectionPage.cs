/*
 * Options page that hosts the market-segment selection control in a single group and exposes its
 * view data through IAccountTypeView, so a presenter can assign data that the control then
 * renders.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.Options.AccountType
{
	public class AccountTypeSelectionPage : OptionPage, IAccountTypeView
	{
		private readonly AccountTypeSelectionOptionsControl accountTypeSelectionOptionsControl;

		public AccountTypeSelectionPage()
		{
			if (this.DesignMode)
			{
				return;
			}

			Header.Image = Images.ImgOptionsAccountType;
			Header.Text = Strings.PageAccountTypeTitle;

			// add View content
			accountTypeSelectionOptionsControl = new AccountTypeSelectionOptionsControl();

			// Any '&' in the resource string is removed before it becomes the group caption.
			OptionGroup group = AddGroup(Strings.StringChangeAccountType.Replace("&", string.Empty));
			group.SetContentControl(accountTypeSelectionOptionsControl);
		}

		public void Init()
		{
		}

		public IAccountAndMarketSegmentViewData MarketSegmentViewData
		{
			get { return accountTypeSelectionOptionsControl.MarketSegmentViewData; }
			// Assigning passes straight through to the control, which rebuilds its table.
			set { accountTypeSelectionOptionsControl.MarketSegmentViewData = value; }
		}

		#region IView Members

		bool IView.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		bool IView.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}

		#endregion
	}
}

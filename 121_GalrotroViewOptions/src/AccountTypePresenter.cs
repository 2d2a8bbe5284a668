/*
 * Presenter for the account-type page. Init loads the segment data into the view and keeps the
 * current segment's name and a warning text. Restart later uses that state to confirm a changed
 * segment with the user before applying it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.CommonDialogs;
using Galrotro.Data;

namespace Galrotro.View.Options
{
	internal class AccountTypePresenter : DialogPagePresenterBase<IAccountTypeView, IAccountTypeModel>
	{
		private string oldDisplayName;
		private string messageFormat;
		
		
		public AccountTypePresenter(IAccountTypeView page, IAccountTypeModel model)
			: base(page, model, OptionPresenterNames.AccountType)
		{
			ResetAbc = false;
		}

		public override void  Init()
		{
			View.Init();
			View.MarketSegmentViewData = Model.GetAccountAndMarketSegmentViewData();
			// Captured before the user can change anything, and later used as the first format
			// argument. A null selected segment throws here.
			oldDisplayName = View.MarketSegmentViewData.SelectedMarketSegment.DisplayName;
			IQualaliaMessage message = EnvironmentData.GetInstance().Languages.ReadMessage(MessageID.TE_TELEKOM_ACCOUNT_CHANGE_WARNING);
			messageFormat = message.Text;
			base.Init();
		}

		public bool ResetAbc { get; private set; }

		/// <summary>
		/// Reading this property has side effects: each read that finds a changed segment shows the
		/// warning again and, if the user confirms, sets ResetAbc and calls SetData. Init must run
		/// first, because the format and the old name come from it.
		/// </summary>
		public override bool Restart
		{
			get 
			{
				if (View.MarketSegmentViewData == null)
				{
					return false;
				}
				
				if (!View.MarketSegmentViewData.IsMarketSegmentChanged)
				{
					return false;
				}

				string message = string.Format(messageFormat, 
					oldDisplayName, 
					View.MarketSegmentViewData.SelectedMarketSegment.DisplayName);

				bool userInput = DisplayMessages.DisplayInformationMessage2(message);

				if (!userInput)
				{
					return false;		
				}

				ResetAbc = View.MarketSegmentViewData.SelectedMarketSegment.Name.Contains("Global");
				View.MarketSegmentViewData.SetData();
				return true;		
			}
		}
	}
}

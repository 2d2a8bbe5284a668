/*
 * Exposes voucher top-up settings to the UI without caching them, reading each property from the
 * current OpcoSettings profile on every access. Send and Cancel pass straight through to that
 * profile's voucher object. The three Request methods only raise events so subscribers can suspend
 * or resume polling or start a prepaid top-up.
 */
using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
	class VoucherTopupData : IVoucherData
	{
		public event Action SuspendM3Poll;

		public event Action ResumeM3Poll;

		public event Action PrepaidTopUp;

		public L0TwoWayState State
		{
			get { return OpcoSettings.Profile.Voucher.State; }			
		}

		public string Title
		{
			get { return OpcoSettings.Profile.Voucher.VoucherCodeTitle; }			
		}

		public string InfoLabel
		{
			get { return OpcoSettings.Profile.Voucher.VoucherCodeLabel; }
		}

		public string Progress
		{
			get { return OpcoSettings.Profile.Voucher.VoucherCodeRunning; }	
		}

		public string PassLabel
		{
			get { return OpcoSettings.Profile.Voucher.VoucherPassLabel; }
		}

		public int MaxLen
		{
			get { return OpcoSettings.Profile.Voucher.MaxLen; }
		}

		public int MinLen
		{
			get { return OpcoSettings.Profile.Voucher.MinLen; }
		}

		public bool UsePassword
		{
			get { return OpcoSettings.Profile.Voucher.UsePass; }
		}

		public int PassMaxLen
		{
			get { return OpcoSettings.Profile.Voucher.PassMaxLen; }
		}

		public int PassMinLen
		{
			get { return OpcoSettings.Profile.Voucher.PassMinLen; }
		}

		public string Message
		{
			get { return OpcoSettings.Profile.Voucher.Message; }
		}

		public string PrepayTopupHelpFileName
		{
			get { return GuiElements.PrepayTopupHelpFileName; }
		}

		/// <summary>
		/// Passes the entered code and password together with both the OpcoSettings and
		/// MisaliaSettings profiles to the voucher object.
		/// </summary>
		public void Send(string code, string pass)
		{
			OpcoSettings.Profile.Voucher.Send(code, pass, OpcoSettings.Profile, MisaliaSettings.Profile);
		}

		/// <summary>
		/// The voucher object's DialogResult is returned unchanged.
		/// </summary>
		public DialogResult Cancel()
		{
			return OpcoSettings.Profile.Voucher.Cancel();
		}

		public void RequestSuspendM3Poll()
		{
			// Copying the handler first keeps a concurrent unsubscribe from making it null between
			// the check and the call. With no subscribers, the request does nothing.
			var eh = this.SuspendM3Poll;
			if (eh != null)
			{
				eh();
			}
		}

		public void RequestResumeM3Poll()
		{
			var eh = this.ResumeM3Poll;
			if (eh != null)
			{
				eh();
			}
		}

		public void RequestPrepaidTopUp()
		{
			var eh = this.PrepaidTopUp;
			if (eh != null)
			{
				eh();
			}
		}
	}
}

using System;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	/// <summary>
	/// Represents a command to configure WLAN settings.
	/// </summary>
	internal sealed class ShowAvailableWlansCommand: ICommand
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ShowAvailableWlansCommand"/> class.
		/// </summary>
		/// <param name="presenter">The presenter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="presenter"/> is <see langword="null"/>.</exception>
		public ShowAvailableWlansCommand( IConnectionPresenter presenter )
		{
			// Rejecting null here lets Execute call the presenter without a check.
			if ( presenter == null ) throw new ArgumentNullException( "presenter" );
			this.presenter = presenter;
		}

		#endregion

		#region ICommand Members

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="tag">Custom parameters.</param>
		public void Execute(params object[] tag)
		{
			// Tag arguments are ignored; every call asks the presenter to show the WLAN list.
			presenter.ShowAvailableWlans();
		}

		#endregion

		#region Private fields

		private readonly IConnectionPresenter presenter;

		#endregion
	}
}

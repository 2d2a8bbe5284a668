using System;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Commands
{
	/// <summary>
	/// Represents the command connecting the main window with other views.
	/// </summary>
	internal sealed class ShowAvailableNetworksCommand: ICommand
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ShowAvailableNetworksCommand"/> class.
		/// </summary>
		/// <param name="presenter">The presenter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="presenter"/> is <see langword="null"/>.</exception>
		public ShowAvailableNetworksCommand( IConnectionPresenter presenter )
		{
			// Rejecting null up front means Execute can call the presenter directly with no guard.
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
			// Any tag arguments are ignored; each call opens the list of available networks.
			presenter.ShowAvailableNetworks();
		}

		#endregion

		#region Private fields

		private readonly IConnectionPresenter presenter;

		#endregion
	}
}

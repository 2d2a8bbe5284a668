using System;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
	/// Event args for general WWAN events
	/// </summary>
	class WwanEventArgs : EventArgs
	{
		/// <summary>
		/// Carries no data; serves as the base for the WWAN event argument types.
		/// </summary>
		public WwanEventArgs()
		    : base()
		{
		}
	}

	/// <summary>
	/// Event args for roaming changed event
	/// </summary>
	class RoamingChangedEventArgs : EventArgs
	{
		private bool roaming;
		
		/// <summary>
		/// The flag is fixed at construction and cannot change afterwards.
		/// </summary>
		internal RoamingChangedEventArgs( bool roaming )
		    : base()
		{
		    this.roaming = roaming;
		}
		
		public bool IsRoaming
		{
		    get
		    {
			    return roaming;
		    }
		}
	}


	/// <summary>
	/// Event args for connection based events
	/// </summary>
	class WwanConnectionEventArgs : WwanEventArgs
	{
		private IConnection connection;
		
		/// <summary>
		/// The connection is stored as given, without a null check.
		/// </summary>
		internal WwanConnectionEventArgs( IConnection connection )
		    : base()
		{
		    this.connection = connection;
		}
		
		public IConnection Connection
		{
		    get
		    {
			    return connection;
		    }
		}
	}	
}

/*
 * Presents one GPS location source to callers. Each request is handed to the owning SdkHandling
 * with this object as the sender, and the owner reports back through the internal Trigger methods,
 * which pass the matching event's handlers to DelegateHandler.AsyncInvoke. Update stores the
 * latest Location snapshot, which backs State and UpdateDifference, and copies its coordinates
 * into the single Position instance.
 */
using System;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace CommonObjects.Level1
{
	internal class JalnetiaLocation : IJalnetiaLocation
	{
		private readonly SdkHandling parent;
		/// <summary>
		/// Created once and overwritten field by field on each Update, so a caller holding Position
		/// sees later values without reading the property again.
		/// </summary>
		private readonly Position position;

		/// <summary>
		/// Latest snapshot from the owner; never null after construction, because Update rejects
		/// null.
		/// </summary>
		private Location location;

		public IJalnetiaPosition Position
		{
			get { return position; }
		}

		public JalnetiaGpsState State
		{
			get { return location.State; }
		}

		public double UpdateDifference
		{
			get { return location.UpdateDifference; }
		}

		public void Start(object state)
		{
			parent.LocationStart(this, state);
		}

		public void Stop(object state)
		{
			parent.LocationStop(this, state);
		}

		public void SetUpdateDifference(double difference, object state)
		{
			parent.LocationSetUpdateDifference(this, difference, state);
		}

		public event Action<IJalnetiaRequestResult> OnStart;

		public event Action<IJalnetiaRequestResult> OnStop;

		public event Action<IJalnetiaRequestResult> OnSetUpdateDifference;

		public event Action<JalnetiaGpsState> OnStateChange;

		public event JalnetiaActionWithTicks<IJalnetiaPosition> OnPositionChange;

		internal void Update(Location location)
		{
			if (location == null)
			{
				throw new ArgumentNullException("location");
			}
			this.location = location;
			position.Altitude = this.location.Altitude;
			position.Latitude = this.location.Latitude;
			position.Longitude = this.location.Longitude;
			position.NumberOfSatellites = this.location.NumberOfSatellites;
		}

		/// <summary>
		/// The position argument shadows the field, so handlers receive whatever the caller passes,
		/// not necessarily the Position property.
		/// </summary>
		internal void TriggerOnPositionChange(IJalnetiaPosition position, long ticks)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaPosition>(OnPositionChange, position, ticks);
		}

		internal void TriggerOnSetUpdateDifference(IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnSetUpdateDifference, result);
		}

		internal void TriggerOnStart(IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnStart, result);
		}

		internal void TriggerOnStateChange(JalnetiaGpsState state)
		{
			DelegateHandler.AsyncInvoke<JalnetiaGpsState>(OnStateChange, state);
		}

		internal void TriggerOnStop(IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnStop, result);
		}

		internal JalnetiaLocation(SdkHandling parent, Location location)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			this.parent = parent;
			// Position must exist before Update runs, because Update writes into it; reversing
			// these lines would throw a NullReferenceException.
			this.position = new Position();
			Update(location);
		}
	}
}

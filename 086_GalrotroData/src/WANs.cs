using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro;
using Galrotro.Platform;

namespace Galrotro.Data
{
	/// <summary>
	/// List of WAN devices with Adder/Remover/Current property etc.
	/// </summary>
	[Serializable]
	[ComVisible(false)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class WANs
	{
		private List<WAN> wanDeviceList;
		private Boolean modified;
		internal static Object LockMe = new Object();

		#region Local stuff eg. NotifyPropertyChanged()
		[NonSerialized] private PropertyChangedEventHandler PropertyChangedDelegates;
		
		/// <summary>
		/// Use the event notify structure from .NET
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{ 
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {PropertyChangedDelegates+=value;}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {PropertyChangedDelegates-=value;}
		}

		private void NotifyPropertyChanged(String info)
		{
			if(null != this.PropertyChangedDelegates)
			{
				this.PropertyChangedDelegates(this, new PropertyChangedEventArgs(info));
			}
		}

		public void NotifyShowoffsChanged()
		{
			if(null != this.PropertyChangedDelegates)
			{
				this.PropertyChangedDelegates(this, new PropertyChangedEventArgs("Showoffs"));
			}
		}

		public void NotifyPropertyChanged(WAN wan, String info)
		{
			if(null != this.PropertyChangedDelegates)
			{
				this.PropertyChangedDelegates(wan, new PropertyChangedEventArgs(info)); 
			}
		}
		#endregion

		#region Public Update index
		/// <summary>
		/// <para>Update indices of own device list using cloned</para>
		/// <para>For the case new device is added by clone (service), so update is done in processor</para>
		/// </summary>
		/// <param name="cloned">Cloned devices from service</param>
		public void UpdateIndices(WANs cloned)
		{
			if(null == cloned)
				throw new ArgumentNullException("cloned");
			
			using (Tracer tracer = new Tracer("Caller=" + StackHandler.GetCaller() + Environment.NewLine 
				+ cloned.ToString()))
			{
				try
				{
					// The compound assignment keeps changed true once any index differs, so one
					// mismatch is enough to force the sort and the notification.
					Boolean changed = false;
					foreach(WAN dev in cloned)
					{
						// Each cloned id must exist in this list; an unknown id gives null here
						// and the Index access throws, which is logged and rethrown below.
						WAN wan = this[dev.Id];	// Find original
						if(changed |= (wan.Index != dev.Index))
						{
							wan.Index = dev.Index;
						}
					}
					// Nothing differs, so the order stays as it is and listeners are not notified.
					if(!changed) return;

					// Now sort accepted list
					lock(LockMe)
					{
						this.wanDeviceList.Sort(delegate(WAN d1, WAN d2) 
						{
							return d1.Index.CompareTo(d2.Index);
						});
					}
					// Notify processor about what happened
					if(this.Count > 0)
					{
						RemotingFactory.BsLogger.Log(TraceLevel.Info, "First device on WAN dev list is "+this.wanDeviceList[0].Name);
					}
					NotifyPropertyChanged("UpdateIndices");
				}
				catch (Exception e)
				{
					tracer.WriteErrorLine(e);
					// The exception is rethrown after logging, so the caller sees the failure;
					// SendUssd swallows its errors instead.
					throw;
				}
			}
		}
		#endregion

		#region Xml serializable
		public WANs()
		{
			this.wanDeviceList = new List<WAN>();
		}
		/// <summary>
		/// Return clone of WanDeviceList
		/// </summary>
		/// <returns></returns>
		public WANs ReadCloned()
		{
			WANs wan = null;
			lock(LockMe)
			{
				wan = Galrotro.Common.DeepClone<WANs>.Clone(this);
				// The clone must not point back to this list, and each device action is reset to
				// Unknown before it is handed out.
				wan.ResetParents(); // don't send parent, no use
				wan.PropertyChangedDelegates = null;
				// Sort according to index column
				wan.wanDeviceList.Sort(
					delegate(WAN p1, WAN p2) 
				{
					return p1.Index.CompareTo(p2.Index);
				});
				// Ok, now update his index column
				// Need serializable up there, cannot send event on all in collection
				Int32 i=0;
				foreach(WAN dev in wan)
				{
					dev.Index = i++;
				}
			}
			return wan;
		}

		[XmlAttribute("Modified")]
		public Boolean Modified
		{
			get {return this.modified;}
			set {this.modified=value;}
		}
		
		/// <summary>
		/// <para>Used for XML serialization only, do not use on normal circumstances.</para>
		/// <para>Gives WAN array read from file as input, and users Add method as output.</para> 
		/// </summary>
		[XmlElement("Wan", typeof(WAN))]
		public List<WAN> WanDeviceList
		{
			get 
			{
				List<WAN> result;
				lock(LockMe)
				{
					// This hands out the live list, not a copy, so the caller must take LockMe
					// again for any later use.
					result = wanDeviceList;
				}
				return result;
			}
			set 
			{
				lock(LockMe)
				{
					this.wanDeviceList = value;
				}
			}
		}
		#endregion XmlSerializable

		#region IEnumerator+
		/// <summary>
		/// Allows foreach to be used to enumerate the WAN objects in the collection
		/// </summary>
		public IEnumerator<WAN> GetEnumerator()
		{
			// The lock is held only while each element is yielded; the underlying iteration is not
			// locked, so a change to the list during foreach can make it throw.
			foreach(WAN wan in this.wanDeviceList)
			{
				lock(LockMe)
				{
					yield return wan;
				}
			}
		}
		#endregion IEnumerator+
		#region Count
		public Int32 Count
		{
			get 
			{
				// Read without the lock; the value can be out of date by the time it is used.
				return this.wanDeviceList.Count;
			}
		}
		/// <summary>
		/// Property calculates how many are "present" in the system (either Active or Inactive)
		/// </summary>
		public int PresentDevices
		{
			get
			{
				lock(LockMe)
				{
					Int32 result = 0;
					foreach(WAN device in wanDeviceList)
					{
						// Counts every status except the ones left out of this list, Unknown among
						// them; after CheckWanDevices every device is Unknown, so this returns
						// zero.
						if((device.ActivityStatus == ActivityMode.Active) || 
							(device.ActivityStatus == ActivityMode.HwDisabled) || 
							(device.ActivityStatus == ActivityMode.SwDisabled) || 
							(device.ActivityStatus == ActivityMode.SwUnknown) || 
							(device.ActivityStatus == ActivityMode.InUse))
						{
							result++;
						}
					}
					return result;
				}
			}
		}
		#endregion Count
		#region VisibilityInfo showoffs
		private VisibilityInfo showoffs;
		/// <summary>
		/// NOT serializable!
		/// </summary>
		[XmlIgnore] public VisibilityInfo Showoffs
		{
			get {return this.showoffs;}
			set 
			{
				lock(LockMe)
				{
					this.showoffs = value;	
				}
			}
		}

		public void ResetShowoffs()
		{
			lock(LockMe)
			{
				this.showoffs = VisibilityInfo.Clear;
			}
		}
		#endregion VisibilityInfo
		#region Add, Remove, Insert
		public void Clear()
		{
			lock(LockMe)
			{
				this.wanDeviceList.Clear();
			}
			NotifyPropertyChanged("Clear");
		}
		/// <summary>
		/// Tells if there is embedded device on the list
		/// </summary>
		/// <returns></returns>
		public Boolean IsEmbedded()
		{
			lock(LockMe)
			{
				foreach(WAN wan in this.wanDeviceList)
				{
					if(wan.Connectivity == ConnectivityType.Embedded)
					{
						return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// This has any sense only if there can be only ONE embedded!
		/// </summary>
		public WAN FirstEmbedded
		{
			get 
			{
				// When the list has no embedded device, a new, unattached WAN is returned, never
				// null.
				WAN emb = new WAN();
				lock(LockMe)
				{
					foreach(WAN wan in this.wanDeviceList)
					{
						if(wan.Connectivity == ConnectivityType.Embedded)
						{
							return wan;
						}
					}
					return emb;
				}
			}
		}
		/// <summary>
		/// Method that sets all present to Fresh
		/// </summary>
		public void SetIsFresh()
		{
			lock(LockMe)
			{
				foreach(WAN wan in this.wanDeviceList)
				{
					if(wan.IsPresent)
					{
						wan.IsFresh = true;
					}
				}
			}
		}
		/// <summary>
		/// Method that sets all present to NEW
		/// </summary>
		public void SetIsNew(bool isNew)
		{
			lock(LockMe)
			{
				foreach(WAN wan in this.wanDeviceList)
				{
					wan.IsNew = isNew;
				}
			}
		}
		/// <summary>
		/// call by processors status,
		/// </summary>
		public int GetNumberOfNewDevices
		{
			get
			{
				lock(LockMe)
				{
					int nbrOfNewDevs = 0;
					foreach(WAN wan in wanDeviceList)
					{
						RemotingFactory.BsLogger.Log(TraceLevel.Verbose, "Device=" + wan.Name + ";new=" + wan.IsNew + ";activ=" + wan.ActivityStatus + ";current=" + wan.IsCurrent);
						if(wan.IsNew)
						{
							++nbrOfNewDevs;
						}	
					}
					RemotingFactory.BsLogger.Log(TraceLevel.Verbose, "Nb new devices=" + nbrOfNewDevs.ToString());
					return nbrOfNewDevs;
				}
			}
		}
		#region Indexer, search
		/// <summary>
		/// <para>Gives you access directly to the linked list that holds all the 
		/// wireless network devices</para>
		/// <para>Intended for read-only access</para>
		/// <para>DO NOT USE! Serializable may read from here</para>
		/// </summary>
		[XmlIgnore] public WAN this[Int32 index]
		{
			get
			{
				WAN result;
				lock(LockMe)
				{
					if(index < 0 || index >= this.wanDeviceList.Count)
					{
						// Only positions inside the list are valid; -1 is not turned into an
						// append here as it is in Insert.
						throw new ArgumentOutOfRangeException("index");
					}
					result = this.wanDeviceList[index];
				}
				return result;
			}
		}
		/// <summary>
		/// <para>Gives you access directly to the linked list that holds all the 
		/// wireless network devices</para>
		/// <para>Intended for read-only access</para>
		/// <para>DO NOT USE! Serializable may read from here</para>
		/// </summary>
		[XmlIgnore] public WAN this[Guid id]
		{
			get
			{
				lock(LockMe)
				{
					foreach(WAN wan in this.wanDeviceList)
					{
						if(wan.Id == id)
							return wan;
					}
					return null;
				}
			}
		}
		#endregion

		#region Methods to add Device
		/// <summary>
		/// Special version for adding the new element to this class
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public WAN Add(Guid id)
		{
			return Add(id, DeviceType.None);
		}

		/// <summary>
		/// Special version for adding the new element to this class
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public WAN Add(Guid id, DeviceType dtype)
		{
			return Add(id, dtype, String.Empty, false);
		}

		/// <summary>
		/// Special version for adding the new element to this class
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public WAN Add(Guid id, DeviceType dtype, String deviceName, Boolean isDefault)
		{
			return this.Insert(0, id, dtype, deviceName, isDefault);
		}

		public WAN AddAtEndOfList(WAN wanDevice)
		{
			return Insert(-1, wanDevice);
		}
		/// <summary>
		/// <para>Inserts the passed in element to the right position in the list</para>
		/// <para>If the index is -1, the element is added to the end of the list i.e. AddAtEndOfList should be used.</para>
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public WAN Insert(int index, Guid id, DeviceType dtype, String deviceName, Boolean isDefault)
		{
			return this.Insert(index, new WAN(id, dtype, deviceName, isDefault));
		}
		/// <summary>
		/// <para>Inserts the passed in element to the right position in the list</para>
		/// <para>If the index is -1, the element is added to the end of the list i.e. AddAtEndOfList should be used.</para>
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public WAN Insert(int index, WAN wanDevice)
		{
			Guid id = wanDevice.Id;
			String deviceName = wanDevice.Name;
			Boolean isDefault = wanDevice.IsDefault;

			if(null == deviceName)
				throw new InvalidOperationException("deviceName is null");

			lock(LockMe)
			{
				// Sorting by Index first puts the given position in terms of the numbered order.
				this.wanDeviceList.Sort(delegate(WAN p1, WAN p2) 
				{
					return p1.Index.CompareTo(p2.Index);
				});
				foreach(WAN wan in wanDeviceList)
				{
					if(wan.Id == id)
					{
						// Ids must be unique; a duplicate throws before anything in the list
						// changes.
						throw new InvalidOperationException("WAN.Insert: Id="+id+" already in list!");
					}
				}
				if(-1 == index)
				{
					// -1 appends at the end; any other value outside 0..Count makes List.Insert
					// throw.
					index = wanDeviceList.Count;
				}
				wanDeviceList.Insert(index, wanDevice);
				Int32 i=0;
				// Renumbers all devices to their list positions, so Index always runs 0..Count-1
				// after an insert.
				foreach(WAN wan in wanDeviceList)
				{
					wan.Index = i++;
				}
				wanDevice.Parent = this;
				// Sets the flag again to the value read at entry, so a change made to it while
				// waiting for the lock is overwritten.
				wanDevice.IsDefault = isDefault;
				modified = true;
			}
			NotifyPropertyChanged("Insert");
			return wanDevice;
		}

		/// <summary>
		/// Moves deviceto beginning of the list
		/// Normally its expected this should NOT be called with automatic changes to current device!
		/// </summary>
		/// <param name="g"></param>
		public void MoveDeviceToTop(Guid g)
		{
			lock(LockMe)
			{
				// With fewer than two devices there is nothing to reorder.
				if(wanDeviceList.Count < 2) return;
				WAN wan = this[g];
				if((null == wan) || (wanDeviceList.IndexOf(wan) == 0)) return;

				// Runs under LockMe, and indices are renumbered so Index matches list
				// position.
				wanDeviceList.Remove(wan);
				wanDeviceList.Insert(0, wan);
				Int32 i=0;
				foreach(WAN dev in wanDeviceList)
				{
					dev.Index = i++;
				}
			}
			RemotingFactory.BsLogger.Log(TraceLevel.Verbose, "Moved device to top:" + g.ToString());
		}
		#endregion Methods to add Device

		#region IndexOf
		public int IndexOf(WAN dev)
		{
			lock(LockMe)
			{
				return this.wanDeviceList.IndexOf(dev);
			}
		}
		/// <summary>
		/// Sets the parent to THIS, BUT does NOT add!
		/// </summary>
		public void SetParents()
		{
			foreach(WAN wan in this.wanDeviceList)
			{
				wan.Parent = this;
			}
		}

		public void ResetParents()
		{
			foreach(WAN wan in this.wanDeviceList)
			{
				wan.Parent = null;
				wan.Action = CUD.Unknown;
			}
		}
		#endregion

		#region Remove
		/// <summary>
		/// Decides whether a device is to be removed from the managed list of devices
		/// </summary>
		/// <param name="dev"></param>
		[ComVisible(false)]
		public delegate Boolean RemoveFilter(WAN dev);

		public void Remove(RemoveFilter confirmFilter)
		{
			lock(LockMe)
			{
				// Walks from the end so that removing an entry does not shift the ones not yet
				// checked.
				Int32 i = wanDeviceList.Count-1, j;
				WAN wan;
				for(j=i; j>=0; j--)
				{
					wan = wanDeviceList[j];
					if(confirmFilter(wan))
					{
						wanDeviceList.Remove(wan);
						modified = true;
					}
				}
			}
		}
		/// <summary>
		/// Remove device from the managed list of devices
		/// </summary>
		/// <param name="del"></param>
		public void Remove(WAN del)
		{
			if(null == del)
				throw new ArgumentNullException("del");
			
			// to find successor for removed device
			Boolean found = false;
			Int32 i, j, count;
			WAN wan;
			Boolean db;

			lock(LockMe)
			{
				count = wanDeviceList.Count-1;
				db = del.IsDefault;
				// Scanning backward keeps the earlier positions valid while the matching entry is
				// removed.
				for(i=count; i>=0; i--) // removing earlier causes this.wanDeviceList to perhaps go over borders!?
				{
					wan = wanDeviceList[i];
					if(wan.Id == del.Id)
					{
						wanDeviceList.Remove(wan);
						modified = true;
						// set last to default
						if(db && count >= 1)
						{
							// Current is read while LockMe is already held; the lock is reentrant
							// for the same thread.
							if(Current != null)
							{
								Current.IsDefault = true;
							}
							else
							{
								wanDeviceList[0].IsDefault = true;
							}
						}
						found = true;
						break;
					}
				}
			}
			if(found)
			{
				// Sorted and renumbered under the lock before listeners are notified.
				lock(LockMe)
				{
					wanDeviceList.Sort(delegate(WAN p1, WAN p2) 
					{
						return p1.Index.CompareTo(p2.Index);
					});
					Int32 k=0;
					foreach(WAN wa in wanDeviceList)
					{
						wa.Index = k++;
					}
				}
				NotifyPropertyChanged("Remove");
			}
			else
			{
				throw new InvalidOperationException("WAN.Remove: Id="+del.Id+" not in list!");
			}
		}

		public void Remove(Guid id)
		{
			WAN wan = null;
			Boolean found = false;
			Int32 i;
			Int32 count;

			lock(LockMe)
			{
				count = wanDeviceList.Count-1;
				for(i=count; i>=0; i--)
				{
					wan = wanDeviceList[i];
					if(wan.Id == id)
					{
						found=true;
						break;
					}
				}
			}

			if(found)
			{
				// Removal goes through Remove(WAN), which keeps the default rule and renumbering;
				// the lookup here only confirms the id exists.
				Remove(wan);
			}
			else
			{
				throw new InvalidOperationException("WAN.Remove: Id="+id+" not in list!");
			}
		}
		#endregion

		public WAN Default
		{
			get
			{
				lock(LockMe)
				{
					foreach(WAN item in wanDeviceList)
					{
						if(item.IsDefault)
						{
							return item;
						}
					}
					return null;
				}
			}
		}
		/// <summary>
		/// New is bound to be always at 2nd
		/// </summary>
		public WAN NewDev
		{
			get
			{
				lock(LockMe)
				{
					WAN newItem = null;
					foreach(WAN item in wanDeviceList)
					{
						if(item.IsNew)
						{
							newItem = item;
							return newItem;
						}
					}
					return newItem;
				}
			}
		}

		public WAN Current
		{
			get
			{
				lock(LockMe)
				{
					foreach(WAN wan in wanDeviceList)
					{
						if(wan.IsCurrent)
						{
							return wan;
						}
					}
					return null;
				}
			}
		}

		public delegate Boolean FindCriterion(WAN wanDevice);

		public WAN FindFirst(FindCriterion criterion)
		{
			lock(LockMe)
			{
				foreach(WAN wan in this.WanDeviceList)
				{
					// DynamicInvoke uses late binding; a criterion that returns null makes the
					// cast throw.
					if((Boolean) criterion.DynamicInvoke(wan))
					{
						return wan;
					}
				}
				return null;
			}
		}
		#region Device list management
		public void CheckWanDevices()
		{
			lock(LockMe)
			{
				// Loop through WAN's
				Boolean foundDefaultDev = false;
				Int32 numberFoundDev = 0;
				if((wanDeviceList!=null) && (wanDeviceList.Count>0))
				{
					foreach(WAN wan in wanDeviceList)
					{
						// Check that exactly 1 is default
						if(wan.IsDefault)
						{
							numberFoundDev++;
							// Keeps the first default and clears the flag on every later one, so
							// exactly one default remains.
							if(foundDefaultDev)
							{
								wan.IsDefault = false;
							}
							foundDefaultDev = true;
						}
					}
					// With no default found, the current device is made the default; with none
					// current, the first in the list is.
					if(!foundDefaultDev)
					{
						RemotingFactory.BsLogger.Log(TraceLevel.Warning, "CheckWanDevices: No default. First assumed!");
						if(Current != null)
						{
							Current.IsDefault = true;
						}
						else
						{
							wanDeviceList[0].IsDefault = true;
						}
					}
					if(numberFoundDev>1)
					{
						RemotingFactory.BsLogger.Log(TraceLevel.Warning, "CheckWanDevices: more than 1 default. First assumed!");
					}
					// Clear all activity statuses
					foreach(WAN wan in wanDeviceList)
					{
						// Every status is reset to Unknown, so statuses have to be reported again
						// after this check.
						wan.ActivityStatus = ActivityMode.Unknown;
					}
				}
			}
		}
		#endregion Device list management

		#region ToString
		public override String ToString()
		{
			StringBuilder sb = new StringBuilder();
			try
			{
				lock(LockMe)
				{
					foreach(WAN wan in wanDeviceList)
					{
						sb.AppendLine(wan.ToString());
					}
					return sb.ToString();
				}
			}
			catch(Exception e)
			{
				// Errors during formatting are returned as text, so ToString never throws; it is
				// used in trace messages.
				return "Error: " + e.ToString();
			}
		}
		#endregion ToString
		#endregion
	}
}

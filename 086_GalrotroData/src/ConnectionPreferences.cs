using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Text;

namespace Galrotro.Data
{
	/// <summary>
	/// Contains the list of all connection settings for the different operators. 
	/// </summary>
	[Serializable]
	[ComVisible(false)]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class ConnectionPreferences
	{
		/// <summary>
		/// Needed for thread safe access
		/// </summary>
		internal static readonly object LockMe = new object();

		/// <summary>
		/// Internal list with connection settings which will be inserted in the model.
		/// </summary>
		private List<ConnectionPreference> connectionSettingsList;

		/// <summary>
		/// Raised when the selected value changes.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Sends a PropertyChangedEvenArgs notification to all subscribers with PropertyName = info.
		/// </summary>
		/// <param name="info">PropertyName</param>
		private void NotifyPropertyChanged(String info)
		{
			// Handlers run on the calling thread. Every caller raises the event after leaving
			// LockMe, so handlers never run while holding the lock.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// The single preference is passed as the sender instead of the collection, so subscribers
		/// can tell which entry the change belongs to.
		/// </summary>
		public void NotifyPropertyChanged(ConnectionPreference p, String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(p, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// Tell client if this object has been modified. This property is set when
		/// modifications are made through this object.
		/// </summary>
		[XmlAttribute("Modified")]
		public bool Modified { get; set; }

		/// <summary>
		/// Enables special handling of connect errors.
		/// </summary>
		[XmlIgnoreAttribute]
		public bool UseSpecialConnectErrorHandling { get; set; }

		/// <summary>
		/// Use with caution, the returned list itself is not protected by the lock!
		/// </summary>
		[XmlElement(ElementName = "ConnectionPreference", Type = typeof(ConnectionPreference))]
		public List<ConnectionPreference> ConnectionSettingsList
		{
			get
			{
				lock (LockMe)
				{
					return connectionSettingsList;
				}
			}
			set
			{
				lock (LockMe)
				{
					// Replacing the list does not set Parent on the new entries; SetParents has to
					// run for that.
					connectionSettingsList = value;
				}
			}
		}

		/// <summary>
		/// Create a deep copy of this object
		/// </summary>
		/// <returns>Copy of this object</returns>
		public ConnectionPreferences ReadCloned()
		{
			ConnectionPreferences clone;
			lock (LockMe)
			{
				// The copy is taken inside the lock, so it reflects one state of the list and not
				// a half-finished add or remove.
				clone = Utilities.Clone(this);
				// Parent is cleared on the copy's entries so they do not refer to a collection
				// object.
				clone.ResetParents();
				// The copy starts with no subscribers, so changes made to it notify nobody until
				// someone subscribes.
				clone.PropertyChanged = null;
			}
			return clone;
		}

		/// <summary>
		/// Returns a read only view of the currently loaded connection settings.
		/// </summary>
		/// <returns>list of connection settings</returns>
		public ReadOnlyCollection<ConnectionPreference> Read()
		{
			lock (LockMe)
			{
				// The wrapper refers to the live list, not a snapshot. Later adds and removes show
				// through it, and reading it does not take LockMe.
				return new ReadOnlyCollection<ConnectionPreference>(connectionSettingsList);
			}
		}

		/// <summary>
		/// Support foreach call
		/// </summary>
		/// <returns>the enumerator</returns>
		public IEnumerator<ConnectionPreference> GetEnumerator()
		{
			// The iterator is lazy. The lock is taken on the first MoveNext and held until the
			// loop ends or the enumerator is disposed, so other threads that need LockMe wait for
			// the whole loop.
			lock (LockMe)
			{
				foreach (ConnectionPreference setting in connectionSettingsList)
				{
					yield return setting;
				}
			}
		}

		/// <summary>
		/// Number of operators in the list.
		///	</summary>
		///	<value>\copydoc idoccpropcon</value> 
		public int Count
		{
			get
			{
				return connectionSettingsList.Count;
			}
		}

		/// <summary>
		/// Removes all settings from the list.
		/// </summary>
		public void Clear()
		{
			lock (LockMe)
			{
				connectionSettingsList.Clear();
			}
			// The notification comes after the lock is released, so handlers run without holding
			// LockMe.
			NotifyPropertyChanged("Clear");
		}

		/// <summary>
		/// Access ConnectionPreferences items by index. This is convenient for iteration.
		/// <para />
		/// There is no set property. Use \ref SetConnectionPreference "SetConnectionPreference" instead.
		/// </summary>
		/// <param name="index"> Index of the requested connection settings data item.</param>
		/// <returns>requested item</returns>
		[XmlIgnore]
		public ConnectionPreference this[int index]
		{
			get
			{
				lock (LockMe)
				{
					// The bounds check throws ArgumentOutOfRangeException naming "index". Valid
					// values are 0 to Count - 1.
					if (index < 0 || index >= connectionSettingsList.Count)
					{
						throw new ArgumentOutOfRangeException("index");
					}
					return connectionSettingsList[index];
				}
			}
		}

		/// <summary>
		/// Access ConnectionPreferences items by name.
		/// <para />
		/// There is no set property. Use \ref SetConnectionPreference "SetConnectionPreference" instead.
		/// </summary>
		/// <param name="name">Name of the requested connection settings data item.</param>
		/// <returns>Entry if data is available or null otherwise</returns>
		[XmlIgnore]
		public ConnectionPreference this[String name]
		{
			get
			{
				lock (LockMe)
				{
					// Linear search where the first entry with an equal Name wins. A null name
					// matches an entry whose Name is null.
					foreach (ConnectionPreference setting in connectionSettingsList)
					{
						if (setting.Name == name)
						{
							return setting;
						}
					}
					return null;
				}
			}
		}

		/// <summary>
		/// Points every entry back at this collection. Entries put in through the
		/// ConnectionSettingsList setter have no Parent until this runs.
		/// </summary>
		public void SetParents()
		{
			foreach (ConnectionPreference setting in connectionSettingsList)
			{
				setting.Parent = this;
			}
		}

		public void ResetParents()
		{
			foreach (ConnectionPreference setting in connectionSettingsList)
			{
				setting.Parent = null;
			}
		}

		/// <summary>
		/// Constructor
		/// <para />
		/// Initializes the values.
		/// </summary>
		public ConnectionPreferences()
		{
			// The list starts empty, not null, so Count, enumeration and lookups work on a fresh
			// instance.
			connectionSettingsList = new List<ConnectionPreference>();
			UseSpecialConnectErrorHandling = false;
		}

		/// <summary>
		/// Read a specific connection settings.
		/// <para />
		/// This call does not wait for and does not need a connection to be established.
		/// </summary>
		/// <param name="homeOpId">\copydoc idoccparamhomeId</param>
		/// <param name="ac">AccountType of the desired connection preference.</param>
		/// <returns>The requested data</returns>
		public ConnectionPreference GetConnectionPreference(String homeOpId, AccountType ac)
		{
			// A null id is rejected, but an empty string is accepted and matches entries whose
			// HomeOpId is empty.
			if (homeOpId == null) throw new ArgumentNullException("homeOpId");
			ConnectionPreference foundItem;
			AccountType altAcType;

			lock (LockMe)
			{
				foundItem = null;
				// Any requested type other than WebSession also accepts Custom entries. WebSession
				// accepts CustomWebSession entries instead. For example, asking for WebSession
				// matches entries of type WebSession or CustomWebSession.
				altAcType = AccountType.Custom;

				if (ac == AccountType.WebSession)
				{
					altAcType = AccountType.CustomWebSession;
				}

				foreach (ConnectionPreference cp in connectionSettingsList)
				{
					if (cp.HomeOpId == homeOpId)
					{
						if ((cp.Account == ac) || (cp.Account == altAcType))
						{
							if (foundItem != null)
							{
								// The lowest SortOrder wins. Because the comparison is strict, a
								// tie keeps the earlier entry: SortOrders 2, 1, 1 return the first
								// entry with 1.
								if (cp.SortOrder < foundItem.SortOrder)
								{
									foundItem = cp;
								}
							}
							else
							{
								foundItem = cp;
							}
						}
					}
				}
				// Returns null when no entry matches both the id and the account type.
				return foundItem;
			}
		}

		/// <summary>
		/// Changes or adds a connection settings entry depending on HomeOpId, AccountType and Name.
		/// </summary>
		/// <param name="apn">The settings to change or to add.</param>
		public void SetConnectionPreference(ConnectionPreference apn)
		{
			if (apn == null)
			{
				throw new ArgumentNullException("apn");
			}
			bool changed = false;

			lock (LockMe)
			{
				foreach (ConnectionPreference cp in connectionSettingsList)
				{
					// An entry's identity is the combination of HomeOpId, Account and Name.
					if ((cp.HomeOpId == apn.HomeOpId) && (cp.Account == apn.Account) && (cp.Name == apn.Name))
					{
						// Breaking right after Remove keeps the foreach valid. The replacement is
						// appended at the end, so replacing an entry moves it to the last
						// position.
						connectionSettingsList.Remove(cp);
						connectionSettingsList.Add(apn);
						Modified = true;
						changed = true;
						break;
					}
				}
				if (!changed)
				{
					// Only a newly added entry gets its Parent set here.
					connectionSettingsList.Add(apn);
					apn.Parent = this;
					Modified = true;
				}
			}

			NotifyPropertyChanged("SetConnectionPreference");
		}

		/// <summary>
		/// Deletes connection settings depending on HomeOpId, AccountType and Name.
		/// <para />
		/// This call does not wait for and does not need a connection to be established.
		/// </summary>
		/// <param name="apn">connection preference to remove</param>
		public void RemoveConnectionPreference(ConnectionPreference apn)
		{
			if (apn == null) throw new ArgumentNullException("apn");
			bool foundIt = false;

			lock (LockMe)
			{
				// The loop runs backwards, so when several entries match, the last matching one is
				// removed.
				for (int i = connectionSettingsList.Count - 1; i >= 0; i--)
				{
					ConnectionPreference cp = connectionSettingsList[i];
					if ((cp.HomeOpId == apn.HomeOpId) && (cp.Account == apn.Account) && (cp.Name == apn.Name))
					{
						connectionSettingsList.Remove(cp);
						Modified = true;
						foundIt = true;
						break;
					}
				}
			}

			// The event is raised only when an entry was actually removed.
			if (foundIt) NotifyPropertyChanged("Remove");
		}

		/// <summary>
		/// Deletes connection settings depending on HomeOpId and AccountType.
		/// <para />
		/// This call does not wait for and does not need a connection to be established.
		/// </summary>
		/// <param name="homeOpId">homeOpId</param>
		/// <param name="acc">account type</param>
		public void RemoveConnectionPreferences(string homeOpId, AccountType acc)
		{
			// Unlike GetConnectionPreference, an empty id is rejected here too.
			if (String.IsNullOrEmpty(homeOpId)) throw new ArgumentNullException("homeOpId");

			lock (LockMe)
			{
				// Iterating backwards keeps the remaining indexes valid while several entries are
				// removed in one pass.
				for (int i = connectionSettingsList.Count - 1; i >= 0; i--)
				{
					var apn = connectionSettingsList[i];
					if ((apn.HomeOpId == homeOpId) && (apn.Account == acc))
					{
						// This removal leaves Modified unchanged and raises no PropertyChanged
						// event.
						connectionSettingsList.Remove(apn);
					}
				}
			}
		}

		/// <summary>
		/// Add a new connection and optionally custom entries Name, PrimaryDNS
		/// and SecondaryDNS to the list.<para />
		/// Throws an exception if entry already exists.
		/// </summary>
		/// <param name="homeOpId">\copydoc idoccparamhomeId</param>
		/// <param name="ac">\copydoc idoccparamac</param>
		/// <param name="apnName">\copydoc idoccprop2apn</param>
		/// <param name="user">\copydoc idoccprop2user</param>
		/// <param name="pass">\copydoc idoccprop2pass</param>
		/// <param name="primaryDNS">\copydoc idoccprop2pridns</param>
		/// <param name="secondaryDNS">\copydoc idoccprop2secdns</param>
		/// <param name="primaryDNSv6">\copydoc idoccprop2pridns</param>
		/// <param name="secondaryDNSv6">\copydoc idoccprop2secdns</param>
		public ConnectionPreference Add(String homeOpId, AccountType ac,
			String apnName, String user, String pass,
			String primaryDNS, String secondaryDNS, String primaryDNSv6, String secondaryDNSv6)
		{
			// Delegates to the full overload with an empty Name.
			return Add(homeOpId, ac, apnName, user, pass, primaryDNS, secondaryDNS, primaryDNSv6, secondaryDNSv6, String.Empty);
		}

		/// <summary>
		/// Add a new connection and optionally custom entries Name, PrimaryDNS
		/// and SecondaryDNS to the list.<para />
		/// Throws an exception if entry already exists.
		/// </summary>
		/// <param name="homeOpId">\copydoc idoccparamhomeId</param>
		/// <param name="ac">\copydoc idoccparamac</param>
		/// <param name="apnName">\copydoc idoccprop2apn</param>
		/// <param name="user">\copydoc idoccprop2user</param>
		/// <param name="pass">\copydoc idoccprop2pass</param>
		/// <param name="primaryDNS">\copydoc idoccprop2pridns</param>
		/// <param name="secondaryDNS">\copydoc idoccprop2secdns</param>
		/// <param name="primaryDNSv6">\copydoc idoccprop2pridns</param>
		/// <param name="secondaryDNSv6">\copydoc idoccprop2secdns</param>
		/// <param name="name">\copydoc idoccapnname</param>
		public ConnectionPreference Add(String homeOpId,
			AccountType ac,
			String apnName,
			String user,
			String pass,
			String primaryDNS,
			String secondaryDNS,
			String primaryDNSv6,
			String secondaryDNSv6,
			String name)
		{
			// The two IPv6 DNS values are not checked and may be null.
			if (homeOpId == null) throw new ArgumentNullException("homeOpId");
			if (apnName == null) throw new ArgumentNullException("apnName");
			if (user == null) throw new ArgumentNullException("user");
			if (pass == null) throw new ArgumentNullException("pass");
			if (primaryDNS == null) throw new ArgumentNullException("primaryDNS");
			if (secondaryDNS == null) throw new ArgumentNullException("secondaryDNS");
			if (name == null) throw new ArgumentNullException("name");

			ConnectionPreference newItem = null;

			lock (LockMe)
			{
				foreach (ConnectionPreference cp in connectionSettingsList)
				{
					// The duplicate check ignores Name. A second entry for the same HomeOpId and
					// Account throws here, although SetConnectionPreference would add it.
					if ((cp.HomeOpId == homeOpId) && (cp.Account == ac))
					{
						throw new InvalidOperationException("ConnectionSetting.Add: HomeOpId=" + homeOpId +
							";AccountType=" + ac + " already in list!");
					}
				}

				newItem = new ConnectionPreference(homeOpId, ac, apnName, user, pass, primaryDNS, secondaryDNS, primaryDNSv6, secondaryDNSv6);

				connectionSettingsList.Add(newItem);
				newItem.Parent = this;
				// Name is set after construction because the constructor has no name parameter.
				newItem.Name = name;
				Modified = true;
			}
			NotifyPropertyChanged("Add");
			return newItem;
		}

		/// <summary>
		/// Return a description of this structure.
		/// </summary>
		/// <returns>description</returns>
		public override String ToString()
		{
			// 800 is only the starting capacity; the builder grows as needed.
			StringBuilder sb = new StringBuilder(800);
			try
			{
				lock (LockMe)
				{
					foreach (ConnectionPreference cp in connectionSettingsList)
					{
						sb.AppendLine(cp.ToString());
					}
					return sb.ToString();
				}
			}
			catch (Exception ex)
			{
				// An exception from any entry's ToString is returned as text instead of being
				// thrown.
				return "Error: " + ex.ToString();
			}
		}

		public String Print()
		{
			StringBuilder sb = new StringBuilder("ConnectionPreference, Count=", 800);
			sb.Append(connectionSettingsList.Count.ToString());
			sb.Append(" ");
			try
			{
				lock (LockMe)
				{
					foreach (ConnectionPreference cp in connectionSettingsList)
					{
						sb.Append("* ").AppendLine(cp.Print2());
					}
					return sb.ToString();
				}
			}
			catch (Exception ex)
			{
				return "Error: " + ex.ToString();
			}
		}
	}
}

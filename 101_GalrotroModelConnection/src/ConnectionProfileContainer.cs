using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Data;

namespace Galrotro.Model.Connection
{
    /// <summary>
    /// Profiles grouped per bearer, where list position matches SortOrder and position 0 is the
    /// selected one.
    /// </summary>
    internal class ConnectionProfileContainer : Dictionary<RankModuleType, IList<IConnectionProfile>>, IConnectionProfileContainer
    {
		internal List<MobileConnectionProfile> ToDeleteList { get; set; }

		public ConnectionProfileContainer()
			: base(5)
		{
			ToDeleteList = new List<MobileConnectionProfile>();
		}

		private IList<IConnectionProfile> GetList(RankModuleType bearer)
		{
			IList<IConnectionProfile> profiles;
			// Gives null when the bearer has no list yet; callers check for that.
			TryGetValue(bearer, out profiles);
			return profiles;
		}
        
        internal void AddBefore(RankModuleType bearer, IConnectionProfile selectedProfile, IConnectionProfile newProfile)
		{
			IList<IConnectionProfile> profiles = GetList(bearer);

			// The first profile for a bearer starts a new list at sort order 0.
			if (profiles == null)
			{
				profiles = new List<IConnectionProfile>(5);
				profiles.Add(newProfile);
				newProfile.SortOrder = 0;
				Add(bearer, profiles);
				return;
			}

			// ensure it's not in the set
			int count = profiles.Count;
			// Already present: nothing changes, including the order.
			if (profiles.Contains(newProfile)) return;

			for (int n = 0; n < count; n++)
			{
				// A profile with the same name is replaced, so names stay unique within a bearer.
				if (profiles[n].Name == newProfile.Name)
				{
					profiles.RemoveAt(n);
					break;
				}
			}

			// insert it at the start
			profiles.Insert(0, newProfile);
			// Renumbers so SortOrder matches position, e.g. three profiles become 0, 1, 2 with the
			// new one at 0.
			count = profiles.Count;
			for (int n = 0; n < count; n++)
			{
				profiles[n].SortOrder = n;
			}
		}
        
        public bool SetAsCurrent(IConnectionProfile item)
        {
			///////////////////////////
            // enforce update semantics
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			//////////////////////////////////////////////////////////////////////
			// ensure we have a list if we didnt' have one at the start just bail
            IList<IConnectionProfile> profiles = GetList(item.Bearer);
			// With fewer than two profiles there is nothing to reorder.
			if (profiles == null) return false;
			//////////////////////////////////////////////
			// Is this container currently of interest to us?
			if (profiles.Count < 2) return false;
			//////////////////////////////////
            // if already active don't do it again
            if (item.Selected) return false;
			///////////////////////////////////
			// Get the index of the item
			int index = profiles.IndexOf(item);
			////////////////////////////////////////////
			// remove the item from the IList container
			// insert it at the head of the collection
            profiles.RemoveAt(index);
			profiles.Insert(0, item);

			///////////////////////////////
			// walk the items and renumber their sort order
			int n = 0;
			// Renumbering keeps SortOrder equal to list position, so the moved item becomes 0.
			foreach (IConnectionProfile profile in profiles)
			{
				profile.SortOrder = n++;
			}
            return true;
        }
    }
}
